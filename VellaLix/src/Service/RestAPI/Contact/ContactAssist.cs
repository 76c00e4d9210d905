/*
 * Plain data holders for contact-directory data: group members, department members, and a
 * container that carries lists of departments, groups and meeting rooms. Every property is a
 * string or a list with no initializer, so each one is null until a value is assigned. The list
 * element types DepartmentTable, GroupTable and RoomTable come from the neighbouring contact model
 * files.
 */
using System.Collections.Generic;

namespace VellaLix.Service.RestAPI.Contact
{
    /// <summary>
    /// Declares no members, so it carries no state or behaviour.
    /// </summary>
    public class ContactAssist
    {
    }

    /// <summary>
    /// Describes one member of a group; groupId and confNumber appear here but not in
    /// DepMemberJsonVo.
    /// </summary>
    public class GroupMemberJsonVo
    {
        public string type
        {
            get; set;
        }

        /// <summary>
        /// 用户手机
        /// </summary>
        public string phone
        {
            get; set;
        }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string name
        {
            get; set;
        }

        /// <summary>
        /// 用户姓名的Pinyin拼音
        /// </summary>
        public string namePinyin
        {
            get; set;
        }

        /// <summary>
        /// 用户姓名编号ID
        /// </summary>
        public string id
        {
            get; set;
        }

        /// <summary>
        /// 用户分组编号
        /// </summary>
        public string groupId
        {
            get; set;
        }

        public string email
        {
            get; set;
        }

        public string confNumber
        {
            get; set;
        }

        public string clientType
        {
            get; set;
        }

        public string callUri
        {
            get; set;
        }

        public string cCode
        {
            get; set;
        }

        public string avatar
        {
            get; set;
        }
    }

    /// <summary>
    /// Department-member counterpart of GroupMemberJsonVo, with departmentId and order in place of
    /// groupId and confNumber; order is text, so numeric sorting would need parsing first.
    /// </summary>
    public class DepMemberJsonVo
    {
        public string avatar
        {
            set; get;
        }

        public string cCode
        {
            set; get;
        }

        public string callUri
        {
            set; get;
        }

        public string clientType
        {
            set; get;
        }

        public string departmentId
        {
            set; get;
        }

        public string email
        {
            set; get;
        }

        public string id
        {
            set; get;
        }

        public string name
        {
            set; get;
        }

        public string namePinyin
        {
            set; get;
        }

        public string order
        {
            set; get;
        }

        public string phone
        {
            set; get;
        }

        public string type
        {
            set; get;
        }
    }

    /// <summary>
    /// Any of the three lists may be null if it was never assigned, so readers should check before
    /// iterating.
    /// </summary>
    public class DepartmentJsonVo
    {
        public List<DepartmentTable> departments
        {
            set; get;
        }

        public List<GroupTable> groups
        {
            set; get;
        }

        public List<RoomTable> meetingRooms
        {
            set; get;
        }
    }
}
