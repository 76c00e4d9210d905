/*
 * Records for one enterprise contact and for a contact-list version tied to a user and an
 * enterprise; all strings default to empty and vs defaults to 0.
 */
namespace VellaLix.Service.Types
{
    /// <summary>
    /// 企业联系人信息表
    /// </summary>
    public class DBEnterpriseContactInfo
    {
        public string id = string.Empty;
        public string uId = string.Empty;
        public string number = string.Empty;
        public string name = string.Empty;
        public string url = string.Empty;
        public string deviceType = string.Empty;

        public DBEnterpriseContactInfo()
        {
        }

        /// <summary>
        /// Replaces null with an empty string for UId, Number, Name and Url, but copies Id and
        /// DeviceType as given, so those two can still end up null.
        /// </summary>
        public DBEnterpriseContactInfo(string Id, string UId, string Number, string Name, string Url, string DeviceType)
        {
            id = Id;
            uId = (UId == null) ? string.Empty : UId;
            number = (Number == null) ? string.Empty : Number;
            name = (Name == null) ? string.Empty : Name;
            url = (Url == null) ? string.Empty : Url;
            deviceType = DeviceType;
        }
    }

    /// <summary>
    /// 企业通讯录版本信息表
    /// </summary>
    public class EnterpriseContactVersion
    {
        public string userID = string.Empty;
        public string enterpriseId = string.Empty;
        public int vs = 0;//通讯录版本
    }
}
