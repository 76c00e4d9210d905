/*
 * Flat record for one enterprise contact member, with the fields of DepMemberJsonVo plus hide,
 * callNum, groupId, confNumber, Number and Position. Every property starts as an empty string, so
 * a new instance holds no nulls, although a caller or deserializer can still assign null.
 * Newtonsoft.Json is imported for the JsonIgnore attribute on PHONE.
 */
using Newtonsoft.Json;

namespace VellaLix.Service.RestAPI.Contact
{
    public class ContactMemberTable
    {
        /// <summary>
        /// PHONE is a constant, so it belongs to the type and not to any instance; JsonIgnore marks
        /// it as excluded from JSON handling.
        /// </summary>
        [JsonIgnore]
        public const string PHONE = "PHONE";

        /// <summary>
        /// 帐号头像ID
        /// </summary>
        public string avatar
        {
            set; get;
        } = "";

        /// <summary>
        /// 国家区号 国际用户才启用
        /// </summary>
        public string cCode
        {
            set; get;
        } = "";

        /// <summary>
        /// 登录URI
        /// </summary>
        public string callUri
        {
            set; get;
        } = "";

        /// <summary>
        /// 终端类型
        /// </summary>
        public string clientType
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户所属企业部门编号
        /// </summary>
        public string departmentId
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户邮箱
        /// </summary>
        public string email
        {
            set; get;
        } = "";

        /// <summary>
        /// 登录帐号原始号码
        /// </summary>
        public string id
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户名称
        /// </summary>
        public string name
        {
            set; get;
        } = "";

        public string namePinyin
        {
            set; get;
        } = "";

        /// <summary>
        /// order is held as text like every other field, so comparing two values as strings puts
        /// "10" before "9".
        /// </summary>
        public string order
        {
            set; get;
        } = "";

        /// <summary>
        /// 登录账户显示号码
        /// </summary>
        public string phone
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户类型
        /// </summary>
        public string type
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户在PC客户端通讯录列表中是否隐藏
        /// </summary>
        public string hide
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户的线路号
        /// </summary>
        public string callNum
        {
            set; get;
        } = "";

        /// <summary>
        /// 账户所属企业分组编号
        /// </summary>
        public string groupId
        {
            set; get;
        } = "";

        /// <summary>
        /// 用户会议室绑定会议号（用户比较少）
        /// </summary>
        public string confNumber
        {
            set; get;
        } = "";

        /// <summary>
        /// Number and Position are PascalCase while the other properties are lowercase; when
        /// Newtonsoft.Json serializes with default settings, it writes each property name unchanged
        /// as its key.
        /// </summary>
        public string Number
        {
            set; get;
        } = "";

        public string Position
        {
            set; get;
        } = "";
    }
}
