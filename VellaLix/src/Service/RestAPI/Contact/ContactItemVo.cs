/*
 * One entry of a contact list that can stand for a root department, department, user, group, room
 * or sub-group, chosen by Type; the other properties carry whichever details apply to that kind,
 * all as strings except OnLine.
 */
namespace VellaLix.Service.RestAPI.Contact
{
    public class ContactItemVo
    {
        /// <summary>
        /// ITEM_TYPE_NONE comes last and is the default for Type, marking an item whose kind has
        /// not been set.
        /// </summary>
        public enum ContactItemType
        {
            ITEM_TYPE_ROOT_DEP,
            ITEM_TYPE_DEP,
            ITEM_TYPE_USER,
            ITEM_TYPE_GROUP,
            ITEM_TYPE_ROOM,
            ITEM_TYPE_SUB_GROUP,
            ITEM_TYPE_NONE
        }

        public ContactItemType Type
        {
            set; get;
        } = ContactItemType.ITEM_TYPE_NONE;

        public string Name
        {
            set; get;
        }

        public string Phone
        {
            set; get;
        }

        public string ClientType
        {
            set; get;
        }

        public string CallUri
        {
            set; get;
        }

        /// <summary>
        /// The only boolean here; it starts false, so an item reads as offline until it is set.
        /// </summary>
        public bool OnLine
        {
            set; get;
        }

        public string Did
        {
            set; get;
        }

        /// <summary>
        /// 分组ID
        /// </summary>
        public string GroupId
        {
            set; get;
        }

        /// <summary>
        /// 头像ID
        /// </summary>
        public string Avatar
        {
            set; get;
        }

        /// <summary>
        /// 会议号
        /// </summary>
        public string ConfNumber
        {
            set; get;
        }

        /// <summary>
        /// 账户对应Dept名称
        /// </summary>
        public string DeptName
        {
            set; get;
        }

        public string Email
        {
            set; get;
        }

        /// <summary>
        /// 账户号码
        /// </summary>
        public string Number
        {
            set; get;
        }

        public string Position
        {
            set; get;
        }

        public string Uid
        {
            set; get;
        }

        /// <summary>
        /// 账户在通讯录中是否隐藏
        /// </summary>
        public string Hide
        {
            // Hide is text rather than a bool, so its meaning depends on the string value written
            // into it.
            set; get;
        }

        /// <summary>
        /// 账户的线路号
        /// </summary>
        public string CallNum
        {
            set; get;
        }
    }
}
