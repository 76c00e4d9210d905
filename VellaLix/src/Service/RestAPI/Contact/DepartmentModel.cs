/*
 * Three record types for departments, groups and meeting rooms, used as the element types of the
 * lists in DepartmentJsonVo.
 */
namespace VellaLix.Service.RestAPI.Contact
{
    /// <summary>
    /// Every field, including level, order and pid, is a string that defaults to empty, so any
    /// numeric use needs parsing.
    /// </summary>
    public class DepartmentTable
    {
        public string id
        {
            get; set;
        } = "";

        public string level
        {
            get; set;
        } = "";

        public string name
        {
            get; set;
        } = "";

        public string order
        {
            get; set;
        } = "";

        public string pid
        {
            get; set;
        } = "";
    }

    /// <summary>
    /// callable and visible are strings rather than bools, and they default to empty.
    /// </summary>
    public class GroupTable
    {
        public string callable
        {
            set; get;
        } = "";

        public string confNumber
        {
            set; get;
        } = "";

        public string id
        {
            set; get;
        } = "";

        public string name
        {
            set; get;
        } = "";

        public string visible
        {
            set; get;
        } = "";
    }

    /// <summary>
    /// Unlike DepartmentTable and GroupTable, these properties have no initializer and stay null
    /// until assigned.
    /// </summary>
    public class RoomTable
    {
        public string id
        {
            set; get;
        }

        public string meetingNumber
        {
            set; get;
        }

        public string displayName
        {
            set; get;
        }

        public string deptId
        {
            set; get;
        }

        public string nameCode
        {
            set; get;
        }

        public string deptName
        {
            set; get;
        }

        public string contacts
        {
            set; get;
        }
    }
}
