/*
 * Implements IDatabaseMgr without any storage. Every write method except updateNotificationFloor
 * returns without effect. Every read except getNotificationFloor returns a fixed value: mostly
 * null, but in some cases false, 0, true, an empty string or a new empty object. The only state is
 * SdkNotificationFloor, which updateNotificationFloor sets and getNotificationFloor reads back,
 * and it lives in memory only for the life of the instance.
 */
using System;
using System.Collections.Generic;

namespace VellaLix.Module.DataCenter
{
    using VellaLix.Service.Types;
    using VellaLix.Service.RestAPI.Contact;
    using VellaLix.Service.RestAPI;


    /// <summary>
    /// Satisfies the whole IDatabaseMgr contract, so it can be passed wherever that interface is
    /// required, yet nothing written through it survives a later read.
    /// </summary>
    internal class FakeDatabase : IDatabaseMgr
    {
        /// <summary>
        /// Starts at 0 by default, and the private setter means only updateNotificationFloor
        /// changes it.
        /// </summary>
        public long SdkNotificationFloor { get; private set; }

        #region   重置和回收

        /// <summary>
        /// None of the reset and shutdown methods has anything to clear. Calling them in any order,
        /// any number of times, has no effect.
        /// </summary>
        public void ReCreateDB()
        {
            return;
        }

        public void shutdown()
        {
            return;
        }
        public void RestoreFactory()
        {
            return;
        }

        #endregion

        #region    代理相关接口

        /// <summary>
        /// Returns null rather than an empty string, so no proxy is reported even right after
        /// updateProxyInfo.
        /// </summary>
        public string getProxyInfo()
        {
            return null;
        }
        public void updateProxyInfo(string proxyStr, bool isDefault)
        {
            return;
        }

        #endregion

        #region  企业组的 connect 信息
        /// <summary>
        /// Returns null, not an empty list, for every groupId, because updateEntGroupConInfo keeps
        /// nothing.
        /// </summary>
        public List<string> getEntGroupConInfo(string groupId)
        {
            return null;
        }

        public void updateEntGroupConInfo(string groupId, List<string> userIds)
        {
            return;
        }

        public void deleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            return;
        }

        public void clearAllEntGroupConInfo()
        {
            return;
        }
        #endregion

        #region  企业联系人 相关接口
        /// <summary>
        /// Both getEntConInfo overloads return null. The array form does not build a dictionary
        /// keyed by the requested types.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types)
        {
            return null;
        }

        public List<DBEnterpriseContactInfo> getEntConInfo(string type)
        {
            return null;
        }

        /// <summary>
        /// Both update overloads and both delete overloads discard their arguments, so later reads
        /// still see nothing.
        /// </summary>
        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList)
        {
            return;
        }

        public void updateEntConInfo(DBEnterpriseContactInfo info)
        {
            return;
        }

        public void deleteEntConInfo(List<string> Ids)
        {
            return;
        }

        public void deleteEntConInfo(string Id)
        {
            return;
        }

        public void clearAllEntConInfo()
        {
            return;
        }

        public void clearAllEntConVer()
        {
            return;
        }

        public void updateContactsVersion(EnterpriseContactVersion info)
        {
            return;
        }

        /// <summary>
        /// Returns null for every userID, meaning no contacts version is ever known.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userID)
        {
            return null;
        }
        #endregion

        #region AppSock设置项
        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo)
        {
            return;
        }

        /// <summary>
        /// No settings are stored, so null comes back for every userID.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            return null;
        }
        #endregion

        #region   DB版本号相关接口

        public void updateDBVersion(int ver)
        {
            return;
        }
        /// <summary>
        /// Always reports version 0, since the value given to updateDBVersion is dropped.
        /// </summary>
        public int getDBVersion()
        {
            return 0;
        }
        #endregion

        #region  服务器地址相关接口

        public void updateServerAddress(DBAddressInfo address, bool isDefault)
        {
            return;
        }

        /// <summary>
        /// Unlike most getters here, returns a fresh DBAddressInfo on each call instead of null.
        /// Callers can read its members without a null check, but changes made to it are not kept.
        /// </summary>
        public DBAddressInfo getServerAddress()
        {
            return new DBAddressInfo();
        }
        #endregion



        #region  NewThink接口
        public DBNemoRoomConfig getNemoRoomConfig()
        {
            return null;
        }

        /// <summary>
        /// waitDone changes nothing; the call returns at once either way.
        /// </summary>
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            return;
        }
        #endregion

        /////////////////////////////////////camera 预置位
        #region camera 预置位

        public void clearCameraPreset()
        {
            return;
        }
        public void delCameraPreSet(string location, int index)
        {
            return;
        }
        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            return;
        }
        /// <summary>
        /// Returns null rather than an empty nested dictionary, whatever updateCameraPreset was
        /// given.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            return null;
        }
        public void clearAllCameraSetting()
        {
            return;
        }
        public void delCameraSetting(string KeyId)
        {
            return;
        }
        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
            return;
        }
        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            return null;
        }

        #endregion

        #region 摄像头参数设置

        public void clearCameraAutoSwitchConfig()
        {
            return;
        }
        public void delCameraAutoSwitch(string location, int micChannel)
        {
            return;
        }
        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            return;
        }
        /// <summary>
        /// Returns null, as updateCameraAutoSwitch stores no location or channel entries.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            return null;
        }
        #endregion
        #region 提醒底线
        /// <summary>
        /// Keeps floor in memory only. For example, after updateNotificationFloor(1500),
        /// getNotificationFloor returns 1500 until the next update on this same instance.
        /// </summary>
        public void updateNotificationFloor(long floor)
        {
            SdkNotificationFloor = floor;
        }
        public long getNotificationFloor()
        {
            return SdkNotificationFloor;
        }
        #endregion

        #region APP相关接口

        #region 登录的用户

        /// <summary>
        /// This void get method, like the other void get methods below, yields nothing at all: no
        /// return value and no other result.
        /// </summary>
        public void getLoginUserList()
        {
            return;
        }

        /// <summary>
        /// The synchronous form returns null, not an empty list, when asked for login users.
        /// </summary>
        public List<DBLoginUserInfo> getLoginUserListSync()
        {
            return null;
        }

        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
            return;
        }

        public void deleteLoginUser(string userID)
        {
            return;
        }

        public void clearAllLoginUser()
        {
            return;
        }

        public void getLoginUser(string userID)
        {
            return;
        }
        #endregion
        #region Call Records

        public void getCallRecordInfoList(string userID)
        {
            return;
        }

        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            return;
        }

        public void deleteCallRecordInfo(string recordID)
        {
            return;
        }

        public void clearCallRecordInfoByUser(string userID)
        {
            return;
        }

        public void clearAllCallRecordInfo(bool waitDone = false)
        {
            return;
        }
        #endregion
        #region schedule
        /// <summary>
        /// Reports that no schedule exists for any id, which matches updateScheduleInfo storing
        /// nothing.
        /// </summary>
        public bool hasScheduleById(string id)
        {
            return false;
        }
        public void getScheduleInfoList(string yearWeek)
        {
            return;
        }

        public void updateScheduleInfo(DBScheduleInfo scheduleInfo)
        {
            return;
        }

        public void deleteScheduleInfo(string id)
        {
            return;
        }
        #endregion
        #region 客户端配置
        public void updateCustomerConfig(DBCustomerInfo info)
        {
            return;
        }

        public string getCustomerConfig()
        {
            return null;
        }
        #endregion

        #region 自动撤回配置信息

        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false)
        {
            return;
        }

        public DBAutoRecallInfo getAutoRecallInfo()
        {
            return null;
        }
        #endregion

        #region 服务路由相关

        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false)
        {
            return;
        }
        public void deleteServerRouteInfo()
        {
            return;
        }
        public DBServerRouteConfig getServerRouteInfo()
        {
            return null;
        }
        #endregion

        #region 通用KEY相关：

        /// <summary>
        /// The value is dropped whatever isRestoreOp is, so getCommonStringInfo returns null for
        /// every key.
        /// </summary>
        public void updateCommonStringInfo(string key, string value, bool isRestoreOp = false)
        {
            return;
        }

        public string getCommonStringInfo(string key, bool isRestoreOp = false)
        {
            return null;
        }

        #endregion

        #endregion

        #region 企业用户
        public List<ContactItemVo> GetContactAllHidedEndpoints()
        {
            return null;
        }
        public void UpdateContactMembers(List<ContactMemberTable> infos)
        {
            return;
        }
        public void UpdateContactDepartments(List<DepartmentTable> infos)
        {
            return;
        }
        public void UpdateContactGroups(List<GroupTable> infos)
        {
            return;
        }
        public void UpdateContactRooms(List<RoomTable> infos)
        {
            return;
        }
        /// <summary>
        /// Returns an empty string, not null, for every uid.
        /// </summary>
        public string GetDepartmentsStringByUid(string uid)
        {
            return "";
        }
        /// <summary>
        /// Returns null for every dId and PageIndex, including the defaults of 0.
        /// </summary>
        public List<VellaLix.Service.RestAPI.Contact.ContactItemVo> GetContactMainListData(int dId = 0, int PageIndex = 0)
        {
            return null;
        }

        public List<ContactItemVo> GetContactMainListDataEx(string orderFirst, int dId = 0, int PageIndex = 0)
        {
            return null;
        }

        public void ClearCurContactPageResource()
        {
            return;
        }

        /// <summary>
        /// Neither key nor pageNum, which defaults to 100, affects the result: it is always null.
        /// </summary>
        public List<ContactItemVo> GetContactPage4Search(string key, int pageIndex, int pageNum = 100)
        {
            return null;
        }

        public List<ContactItemVo> GetContactGroup()
        {
            return null;
        }

        public List<ContactItemVo> GetContactRooms()
        {
            return null;
        }

        public List<ContactItemVo> GetContactGroupMember(string groupId)
        {
            return null;
        }
        public void ResetAllContactDB()
        {
            return;
        }
        #endregion

        #region QR登录配对
        public void updatePairDeviceAddr(string sAddr)
        {
            return;
        }
        public string getPairDeviceAddr()
        {
            return null;
        }
        /// <summary>
        /// Returns null even after updateQRloginConfig, which keeps nothing.
        /// </summary>
        public string GetQRloginConfigr()
        {
            return null;
        }
        public void updateQRloginConfig(DBQRloginConfig config, bool isDefault = false)
        {
            return;
        }
        #endregion

        public void UpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            return;
        }
        public DBEnterpriseDomain GetEnterpriseDomain()
        {
            return null;
        }
        /// <summary>
        /// The entering tone always reads as off, since UpdateEnteringTone stores no flag.
        /// </summary>
        public bool GetEnteringTone()
        {
            return false;
        }
        public void UpdateEnteringTone(bool flag)
        {
            return;
        }

        /// <summary>
        /// Returns true for every userid, even after AddUserFirstExperience, because that call
        /// records nothing.
        /// </summary>
        public bool getUserFirstExperience(string userid)
        {
            return true;
        }

        public void AddUserFirstExperience(string userid)
        {
            return;
        }

        #region 24小时免登录
        /// <summary>
        /// Returns null for any username and pwd, so no saved automatic login is ever found.
        /// </summary>
        public UserLoginAutoInfo getUserAutoLoginInfo(string username, string pwd)
        {
            return null;
        }

        public void updateOrAddUserAutoLoginInfo(string username, string pwd, DateTime startTime, string loginResponseInfo)
        {
            return;
        }

        public void DelteAllUserLoginAutoInfo()
        {
            return;
        }
        #endregion

        #region 批注推送标记信息
        /// <summary>
        /// Returns string.Empty rather than null, and UpdateAnnotateInfo does not change that.
        /// </summary>
        public string getDbAnnotateInfo()
        {
            return string.Empty;
        }

        public void UpdateAnnotateInfo(string info, bool isDefault = false)
        {
            return;
        }
        #endregion

        #region  美颜和背景虚化信息
        /// <summary>
        /// UpdateOrAddUserVirBgBeautyFilterInfo, AddVirBgImgInfo and DelUserVirBgImgInfo all return
        /// false and store nothing.
        /// </summary>
        public bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info)
        {
            return false;
        }
        public bool AddVirBgImgInfo(string userid, string imgPath, string imgGuid)
        {
            return false;
        }
        public bool DelUserVirBgImgInfo(string userid, string imgGuid)
        {
            return false;
        }

        public string GetUserVirBgBeautyFilterInfo(string userid)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns null, not an empty list, for every userid.
        /// </summary>
        public List<UserUploadImgInfo> GetUserUploadVirBgImgs(string userid)
        {
            return null;
        }
        #endregion
    }

}
