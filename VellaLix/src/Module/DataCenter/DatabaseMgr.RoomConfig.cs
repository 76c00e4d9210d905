/*
 * Stores a video-conferencing device's room settings and its camera presets in local database
 * tables, and reads them back. The public methods hand each job to mHandler: reads that return a
 * value use sendAction, and writes and deletes use postAction. The private _priv methods run the
 * SQL over the connection from GetOleDbConnection. Settings live in a row keyed by the serial
 * number, and presets live in rows keyed by the text "location-index". Reading the settings also
 * upgrades the table: when newer columns are missing, it drops and recreates the table and saves
 * the values back. Every database error is logged and swallowed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Saves config as the settings row keyed by config.mSerialNumber. If a row with that SN
        /// exists, it overwrites every other column. Otherwise it first calls
        /// clearNemoRoomConfig_priv, passing clearCallRecord through, and then inserts a new row.
        /// Failures and exceptions only reach the log, so the caller cannot tell whether anything
        /// was written.
        /// </summary>
        private void updateNemoRoomConfig_priv(DBNemoRoomConfig config, bool clearCallRecord = true)
        {
            try
            {
                string tableName = nemoRoomConfigTableName;
                string act = "";
                // The serial number is the row key: the insert stores it as SN and the update uses
                // it in the where clause.
                string key = config.mSerialNumber;
                // This one check decides both the SQL statement and where @key must sit in the
                // parameter list built below.
                bool isExist = IsEntryExisting(tableName, "SN", config.mSerialNumber);
                if (isExist)
                {
                    // The update sets every column except SN, which appears only in the where
                    // clause. OLE DB binds parameters by position, not by name, so this column
                    // order must match the AddWithValue calls from @swversion through @mHttpsPort.
                    act = "update " + tableName + " set [swversion]=@swversion,[hwversion]=@hwversion,[devicename]=@devicename"
                        + ",[devicenumber]=@devicenumber,[serverAddress]=@serverAddress"
                        + ",[videoinputDev]=@videoinputDev,[audioinputDev]=@audioinputDev,[audiooutputDev]=@audiooutputDev"
                        + ",[language]=@language,[autoanswer]=@autoanswer,[isdhcp]=@isdhcp"
                        + ",[ipaddress]=@ipaddress,[gateway]=@gateway,[submask]=@submask"
                        + ",[dns1]=@dns1,[dns2]=@dns2,[volume]=@volume,[oobflag]=@oobflag"
                        + ",[cameraAutoSwitchFlag]=@cameraAutoSwitchFlag,[dotDisturbIncall]=@dotDisturbIncall"
                        + ",[feccClosed]=@feccClosed"
                        + ",[Screenoffset_left]=@Screenoffset_left,[Screenoffset_top]=@Screenoffset_top"
                        + ",[Screenoffset_width]=@Screenoffset_width,[Screenoffset_height]=@Screenoffset_height"
                        + ",[layoutmode]=@layoutmode,[layoutbasemode]=@layoutbasemode"
                        + ",[mIsProxySet]=@mIsProxySet"
                        + ",[mProxyDomain]=@mProxyDomain,[mProxyPort]=@mProxyPort"
                        + ",[mProxyAuthMode]=@mProxyAuthMode,[mIsUdpForwardSet]=@mIsUdpForwardSet"
                        + ",[mForwardDomain]=@mForwardDomain,[mForwarPort]=@mForwarPort"
                        + ",[mDVIorVGA]=@mDVIorVGA,[mMainWindowScreenIndex]=@mMainWindowScreenIndex"
                        + ",[mMEHardSupportTouch]=@mMEHardSupportTouch"
                        + ",[mSoftKeyboradOpen]=@mSoftKeyboradOpen"
                        + ",[mStartupOnReboot]=@mStartupOnReboot"
                        + ",[mEnabledAEDumper]=@mEnabledAEDumper"
                        + ",[mLocalViewMirror]=@mLocalViewMirror"
                        + ",[mSysSleepTime]=@mSysSleepTime"
                        + ",[mScreenSaversTime]=@mScreenSaversTime"
                        + ",[mOpen4KTest]=@mOpen4KTest"
                        + ",[mInput1ECEnable]=@mInput1ECEnable"
                        + ",[mInput1MusicEnable]=@mInput1MusicEnable"
                        + ",[mInput2Open]=@mInput2Open"
                        + ",[mInput2MusicEnable]=@mInput2MusicEnable"
                        + ",[mInput2MixOutput]=@mInput2MixOutput"
                        + ",[mCustomerExperienceNemo]=@mCustomerExperienceNemo"
                        + ",[mCustomerServiceNemo]=@mCustomerServiceNemo,[mCustomerServicePhone]=@mCustomerServicePhone"
                        + ",[mRecordingNotify]=@mRecordingNotify"
                        + ",[mAPPassword]=@mAPPassword,[mAPIsOpened]=@mAPIsOpened"
                        + ",[mIsSocks5ProxySet]=@mIsSocks5ProxySet"
                        + ",[mSock5ProxyDomain]=@mSock5ProxyDomain,[mSock5ProxyPort]=@mSock5ProxyPort"
                        + ",[mSock5Username]=@mSock5Username,[mSock5Password]=@mSock5Password"
                        + ",[mOnlyShowChairman]=@mOnlyShowChairman"
                        + ",[mDisplayNameSizeIndex]=@mDisplayNameSizeIndex"
                        + ",[mCanBeCalledIndex]=@mCanBeCalledIndex"
                        + ",[mHdmiContentWithAudio]=@mHdmiContentWithAudio"
                        + ",[mHttpPort]=@mHttpPort,[mHttpsPort]=@mHttpsPort"
                        + " where SN=@key";
                }
                else
                {
                    // This runs only when no row carries this serial number, so a new or changed
                    // serial number always goes through this call before the insert. The reader
                    // below only ever looks at the first row of the table.
                    clearNemoRoomConfig_priv(clearCallRecord);
                    // SN is the first column here and @key the first value, which is why @key is
                    // added before all other parameters on this path. A new column must be added
                    // to this column list, the values list, the update statement and the parameter
                    // list, all at matching positions.
                    act = "insert into " + tableName + " ([SN], [swversion], [hwversion], [devicename], [devicenumber], [serverAddress], [videoinputDev], [audioinputDev], [audiooutputDev], [language], [autoanswer], [isdhcp], [ipaddress], [gateway], [submask], [dns1], [dns2], [volume], [oobflag], [cameraAutoSwitchFlag], [dotDisturbIncall], [feccClosed], [Screenoffset_left], [Screenoffset_top], [Screenoffset_width], [Screenoffset_height],[layoutmode],[layoutbasemode],[mIsProxySet],[mProxyDomain],[mProxyPort],[mProxyAuthMode],[mIsUdpForwardSet],[mForwardDomain],[mForwarPort],[mDVIorVGA],[mMainWindowScreenIndex],[mMEHardSupportTouch],[mSoftKeyboradOpen],[mStartupOnReboot],[mEnabledAEDumper],[mLocalViewMirror],[mSysSleepTime],[mScreenSaversTime],[mOpen4KTest],[mInput1ECEnable],[mInput1MusicEnable],[mInput2Open],[mInput2MusicEnable],[mInput2MixOutput],[mCustomerExperienceNemo],[mCustomerServiceNemo],[mCustomerServicePhone],[mRecordingNotify],[mAPPassword],[mAPIsOpened],[mIsSocks5ProxySet],[mSock5ProxyDomain],[mSock5ProxyPort],[mSock5Username],[mSock5Password],[mOnlyShowChairman],[mDisplayNameSizeIndex],[mCanBeCalledIndex],[mHdmiContentWithAudio],[mHttpPort],[mHttpsPort]) values (@key,@swversion,@hwversion,@devicename,@devicenumber,@serverAddress,@videoinputDev,@audioinputDev,@audiooutputDev,@language,@autoanswer, @isdhcp,@ipaddress,@gateway,@submask,@dns1,@dns2,@volume,@oobflag,@cameraAutoSwitchFlag,@dotDisturbIncall,@feccClosed,@Screenoffset_left,@Screenoffset_top,@Screenoffset_width,@Screenoffset_height,@layoutmode,@layoutbasemode,@mIsProxySet,@mProxyDomain,@mProxyPort,@mProxyAuthMode,@mIsUdpForwardSet,@mForwardDomain,@mForwarPort,@mDVIorVGA,@mMainWindowScreenIndex,@mMEHardSupportTouch,@mSoftKeyboradOpen,@mStartupOnReboot,@mEnabledAEDumper,@mLocalViewMirror,@mSysSleepTime,@mScreenSaversTime,@mOpen4KTest,@mInput1ECEnable,@mInput1MusicEnable,@mInput2Open,@mInput2MusicEnable,@mInput2MixOutput,@mCustomerExperienceNemo,@mCustomerServiceNemo,@mCustomerServicePhone,@mRecordingNotify,@mAPPassword,@mAPIsOpened,@mIsSocks5ProxySet,@mSock5ProxyDomain,@mSock5ProxyPort,@mSock5Username,@mSock5Password,@mOnlyShowChairman,@mDisplayNameSizeIndex,@mCanBeCalledIndex,@mHdmiContentWithAudio,@mHttpPort,@mHttpsPort)";
                }
                using (OleDbCommand act_cmd = new OleDbCommand(act, this.GetOleDbConnection()))
                {
                // On insert, @key binds to the first placeholder of values (@key,@swversion,...),
                // so it has to be added first.
                if (!isExist)
                {
                    act_cmd.Parameters.AddWithValue("@key", key);
                }
                // These parameters follow the placeholder order shared by both statements.
                // Swapping two lines would put each value into the other's column, or fail when
                // the types don't fit.
                act_cmd.Parameters.AddWithValue("@swversion", config.mSwVersion);
                act_cmd.Parameters.AddWithValue("@hwversion", config.mHwVersion);
                act_cmd.Parameters.AddWithValue("@devicename", config.mDeviceName);
                act_cmd.Parameters.AddWithValue("@devicenumber", config.mDeviceNumber);
                act_cmd.Parameters.AddWithValue("@serverAddress", config.mServerAddress);
                act_cmd.Parameters.AddWithValue("@videoinputDev", config.mVideoInputDev);
                act_cmd.Parameters.AddWithValue("@audioinputDev", config.mAudioInputDev);
                act_cmd.Parameters.AddWithValue("@audiooutputDev", config.mAudioOutputDev);
                act_cmd.Parameters.AddWithValue("@language", config.mLanguage);
                act_cmd.Parameters.AddWithValue("@autoanswer", config.mAutoAnswer);
                act_cmd.Parameters.AddWithValue("@isdhcp", config.mIsDhcp);
                act_cmd.Parameters.AddWithValue("@ipaddress", config.mIpAddress);
                act_cmd.Parameters.AddWithValue("@gateway", config.mGateway);
                act_cmd.Parameters.AddWithValue("@submask", config.mSubMask);
                act_cmd.Parameters.AddWithValue("@dns1", config.mDns1);
                act_cmd.Parameters.AddWithValue("@dns2", config.mDns2);
                act_cmd.Parameters.AddWithValue("@volume", config.mVolmueValue);
                act_cmd.Parameters.AddWithValue("@oobflag", config.mOOBFlag);
                act_cmd.Parameters.AddWithValue("@cameraAutoSwitchFlag", config.mCameraAutoSwitchFlag);
                act_cmd.Parameters.AddWithValue("@dotDisturbIncall", config.mDotDisturbIncall);
                // The feccClosed column is written from mFeccControlOpened, and the reader maps
                // the same column back into the same field, so the value round-trips unchanged.
                act_cmd.Parameters.AddWithValue("@feccClosed", config.mFeccControlOpened);
                act_cmd.Parameters.AddWithValue("@Screenoffset_left", config.mScreenoffset_left);
                act_cmd.Parameters.AddWithValue("@Screenoffset_top", config.mScreenoffset_top);
                act_cmd.Parameters.AddWithValue("@Screenoffset_width", config.mScreenoffset_width);
                act_cmd.Parameters.AddWithValue("@Screenoffset_height", config.mScreenoffset_height);
                // mLayoutmodeCount goes into the layoutmode column, which the reader casts back to
                // string.
                act_cmd.Parameters.AddWithValue("@layoutmode", config.mLayoutmodeCount);
                act_cmd.Parameters.AddWithValue("@layoutbasemode", config.mLayoutBaseMode);
                act_cmd.Parameters.AddWithValue("@mIsProxySet", config.mIsProxySet);
                act_cmd.Parameters.AddWithValue("@mProxyDomain", config.mProxyDomain);
                act_cmd.Parameters.AddWithValue("@mProxyPort", config.mProxyPort);
                act_cmd.Parameters.AddWithValue("@mProxyAuthMode", config.mProxyAuthMode);
                act_cmd.Parameters.AddWithValue("@mIsUdpForwardSet", config.mIsUdpForwardSet);
                act_cmd.Parameters.AddWithValue("@mForwardDomain", config.mForwardDomain);
                act_cmd.Parameters.AddWithValue("@mForwarPort", config.mForwarPort);
                act_cmd.Parameters.AddWithValue("@mDVIorVGA", config.mDVIorVGA);
                act_cmd.Parameters.AddWithValue("@mMainWindowScreenIndex", config.mMainWindowScreenIndex);
                act_cmd.Parameters.AddWithValue("@mMEHardSupportTouch", config.mMEHardSupportTouch);
                act_cmd.Parameters.AddWithValue("@mSoftKeyboradOpen", config.mSoftKeyboradOpen);
                act_cmd.Parameters.AddWithValue("@mStartupOnReboot", config.mStartupOnReboot);
                act_cmd.Parameters.AddWithValue("@mEnabledAEDumper", config.mEnabledAEDumper);
                act_cmd.Parameters.AddWithValue("@mLocalViewMirror", config.mLocalViewMirror);
                act_cmd.Parameters.AddWithValue("@mSysSleepTime", config.mSysSleepTime);
                act_cmd.Parameters.AddWithValue("@mScreenSaversTime", config.mScreenSaversTime);
                act_cmd.Parameters.AddWithValue("@mOpen4KTest", config.mOpen4KTest);
                act_cmd.Parameters.AddWithValue("@mInput1ECEnable", config.mInput1ECEnable);
                act_cmd.Parameters.AddWithValue("@mInput1MusicEnable", config.mInput1MusicEnable);
                act_cmd.Parameters.AddWithValue("@mInput2Open", config.mInput2Open);
                act_cmd.Parameters.AddWithValue("@mInput2MusicEnable", config.mInput2MusicEnable);
                act_cmd.Parameters.AddWithValue("@mInput2MixOutput", config.mInput2MixOutput);
                act_cmd.Parameters.AddWithValue("@mCustomerExperienceNemo", config.mCustomerExperienceNemo);
                act_cmd.Parameters.AddWithValue("@mCustomerServiceNemo", config.mCustomerServiceNemo);
                act_cmd.Parameters.AddWithValue("@mCustomerServicePhone", config.mCustomerServicePhone);
                act_cmd.Parameters.AddWithValue("@mRecordingNotify", config.mRecordingNotify);
                act_cmd.Parameters.AddWithValue("@mAPPassword", config.mAPPassword);
                act_cmd.Parameters.AddWithValue("@mAPIsOpened", config.mAPIsOpened);
                act_cmd.Parameters.AddWithValue("@mIsSocks5ProxySet", config.mIsSocks5ProxySet);
                act_cmd.Parameters.AddWithValue("@mSock5ProxyDomain", config.mSock5ProxyDomain);
                act_cmd.Parameters.AddWithValue("@mSock5ProxyPort", config.mSock5ProxyPort);
                act_cmd.Parameters.AddWithValue("@mSock5Username", config.mSock5Username);
                act_cmd.Parameters.AddWithValue("@mSock5Password", config.mSock5Password);
                act_cmd.Parameters.AddWithValue("@mOnlyShowChairman", config.mOnlyShowChairman);
                act_cmd.Parameters.AddWithValue("@mDisplayNameSizeIndex", config.mDisplayNameSizeIndex);
                act_cmd.Parameters.AddWithValue("@mCanBeCalledIndex", config.mCanBeCalledIndex);
                act_cmd.Parameters.AddWithValue("@mHdmiContentWithAudio", config.mHdmiContentWithAudio);
                act_cmd.Parameters.AddWithValue("@mHttpPort", config.mHttpPort);
                act_cmd.Parameters.AddWithValue("@mHttpsPort", config.mHttpsPort);
                // On update, @key binds to the trailing where SN=@key, so it must be added after
                // every set value.
                if (isExist)
                {
                    act_cmd.Parameters.AddWithValue("@key", key);
                }
    
                // ExecuteNonQuery returns the number of rows affected. A count of zero means the
                // update matched nothing or the insert added nothing; this is logged but not
                // retried.
                int retVal = act_cmd.ExecuteNonQuery();
                if (retVal <= 0)
                {
                    log.Error("add/update user(" + key + ") failure");
                }
                }
            }
            catch (Exception e)
            {
                // Exceptions are swallowed after logging, for example when the SQL names a column
                // the table lacks. The caller gets no signal either way.
                log.Error("update user exception: " + e);
            }
        }

        /// <summary>
        /// Runs the read through mHandler.sendAction and returns whatever the lambda assigned. The
        /// variable is read right after sendAction returns, so this depends on the lambda having
        /// run by then; otherwise null comes back. Null also comes back when the table is empty or
        /// the read fails.
        /// </summary>
        public DBNemoRoomConfig getNemoRoomConfig()
        {
            DBNemoRoomConfig config = null;
            mHandler.sendAction(()=>
                {
                    config = getNemoRoomConfig_Priv();
                });
            return config;
        }

        /// <summary>
        /// Reads the first settings row into a new DBNemoRoomConfig. Columns present in every
        /// schema are cast directly, while later columns are read only if the table has them. If
        /// any later column is missing, the table is rebuilt and the values just read are written
        /// back. Returns null on an empty table or any error.
        /// </summary>
        private DBNemoRoomConfig getNemoRoomConfig_Priv()
        {
            try
            {
                // select * returns whatever columns the table has right now, which lets the
                // Columns.Contains checks below detect an older schema.
                string act = "select * from " + nemoRoomConfigTableName;
                DataSet ds = new DataSet();
                using (OleDbDataAdapter adapt = new OleDbDataAdapter(act, this.GetOleDbConnection()))
                using (OleDbCommand select_cmd = adapt.SelectCommand)
                {
                    adapt.Fill(ds, nemoRoomConfigTableName);
                }
                // Only the first row is used; any further rows are ignored.
                if (ds.Tables[nemoRoomConfigTableName].Rows.Count > 0)
                {
                    DataRow firstRow = ds.Tables[nemoRoomConfigTableName].Rows[0];
                    DBNemoRoomConfig config = new DBNemoRoomConfig();
                    // Becomes true as soon as one checked column is missing, and triggers the
                    // rebuild at the end of the read.
                    bool isHasNewRow = false;
                    try
                    {
                        // These columns are read without checks. A DBNull value or a column of
                        // another type throws InvalidCastException, and the catch below turns that
                        // into a null result.
                        config.mSerialNumber = (string)firstRow["SN"];
                        config.mSwVersion = (string)firstRow["swversion"];
                        config.mHwVersion = (string)firstRow["hwversion"];
                        config.mDeviceName = (string)firstRow["devicename"];
                        config.mDeviceNumber = (string)firstRow["devicenumber"];
                        config.mServerAddress = (string)firstRow["serverAddress"];
                        config.mVideoInputDev = (string)firstRow["videoinputDev"];
                        config.mAudioInputDev = (string)firstRow["audioinputDev"];
                        config.mAudioOutputDev = (string)firstRow["audiooutputDev"];
                        config.mLanguage = (string)firstRow["language"];
                        config.mAutoAnswer = (int)firstRow["autoanswer"];
                        config.mIsDhcp = (bool)firstRow["isdhcp"];
                        config.mIpAddress = (string)firstRow["ipaddress"];
                        config.mGateway = (string)firstRow["gateway"];
                        config.mSubMask = (int)firstRow["submask"];
                        config.mDns1 = (string)firstRow["dns1"];
                        config.mDns2 = (string)firstRow["dns2"];
                        config.mVolmueValue = (int)firstRow["volume"];
                        config.mOOBFlag = (bool)firstRow["oobflag"];
                        // Each later column is tested on its own. A missing one leaves the field
                        // at the value new DBNemoRoomConfig() gave it and marks the table for
                        // rebuilding.
                        if(firstRow.Table.Columns.Contains("cameraAutoSwitchFlag"))
                        {
                            config.mCameraAutoSwitchFlag = (int)firstRow["cameraAutoSwitchFlag"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("dotDisturbIncall"))
                        {
                            config.mDotDisturbIncall = (bool)firstRow["dotDisturbIncall"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("feccClosed"))
                        {
                            config.mFeccControlOpened = (bool)firstRow["feccClosed"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("Screenoffset_left"))
                        {
                            config.mScreenoffset_left = (int)firstRow["Screenoffset_left"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("Screenoffset_top"))
                        {
                            config.mScreenoffset_top = (int)firstRow["Screenoffset_top"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("Screenoffset_width"))
                        {
                            config.mScreenoffset_width = (int)firstRow["Screenoffset_width"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if(firstRow.Table.Columns.Contains("Screenoffset_height"))
                        {
                            config.mScreenoffset_height = (int)firstRow["Screenoffset_height"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // layoutmode is read as a string, while layoutbasemode just below is read
                        // as an int.
                        if (firstRow.Table.Columns.Contains("layoutmode"))
                        {
                            config.mLayoutmodeCount = (string)firstRow["layoutmode"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("layoutbasemode"))
                        {
                            config.mLayoutBaseMode = (int)firstRow["layoutbasemode"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // Only mIsProxySet is tested, yet seven proxy and forwarding columns are
                        // read, so they are treated as one group. If mIsProxySet exists but
                        // another column in the group does not, the DataRow indexer throws
                        // ArgumentException and the read returns null without rebuilding.
                        if (firstRow.Table.Columns.Contains("mIsProxySet"))
                        {
                            config.mIsProxySet = (bool)firstRow["mIsProxySet"];
                            config.mProxyDomain = (string)firstRow["mProxyDomain"];
                            config.mProxyPort = (int)firstRow["mProxyPort"];
                            config.mProxyAuthMode = (string)firstRow["mProxyAuthMode"];
                            config.mIsUdpForwardSet = (bool)firstRow["mIsUdpForwardSet"];
                            config.mForwardDomain = (string)firstRow["mForwardDomain"];
                            config.mForwarPort = (int)firstRow["mForwarPort"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mDVIorVGA"))
                        {
                            config.mDVIorVGA = (string)firstRow["mDVIorVGA"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // mMainWindowScreenIndex stands for a group in the same way: its presence
                        // is taken to mean the touch, soft keyboard and startup columns exist too.
                        if (firstRow.Table.Columns.Contains("mMainWindowScreenIndex"))
                        {
                            config.mMainWindowScreenIndex = (int)firstRow["mMainWindowScreenIndex"];
                            config.mMEHardSupportTouch = (bool)firstRow["mMEHardSupportTouch"];
                            config.mSoftKeyboradOpen = (bool)firstRow["mSoftKeyboradOpen"];
                            config.mStartupOnReboot = (bool)firstRow["mStartupOnReboot"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mEnabledAEDumper"))
                        {
                            config.mEnabledAEDumper = (bool)firstRow["mEnabledAEDumper"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mLocalViewMirror"))
                        {
                            config.mLocalViewMirror = (bool)firstRow["mLocalViewMirror"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // mSysSleepTime and mScreenSaversTime are read as a pair under a single
                        // check.
                        if (firstRow.Table.Columns.Contains("mSysSleepTime"))
                        {
                            config.mSysSleepTime = (int)firstRow["mSysSleepTime"];
                            config.mScreenSaversTime = (int)firstRow["mScreenSaversTime"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mOpen4KTest"))
                        {
                            config.mOpen4KTest = (bool)firstRow["mOpen4KTest"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // The single mInput1ECEnable check guards all five input columns read
                        // inside this block.
                        if (firstRow.Table.Columns.Contains("mInput1ECEnable"))
                        {
                            config.mInput1ECEnable = (bool)firstRow["mInput1ECEnable"];
                            config.mInput1MusicEnable = (bool)firstRow["mInput1MusicEnable"];
                            config.mInput2Open = (bool)firstRow["mInput2Open"];
                            config.mInput2MusicEnable = (bool)firstRow["mInput2MusicEnable"];
                            config.mInput2MixOutput = (bool)firstRow["mInput2MixOutput"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mCustomerExperienceNemo"))
                        {
                            config.mCustomerExperienceNemo = (string)firstRow["mCustomerExperienceNemo"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // mCustomerServicePhone is read on the strength of the
                        // mCustomerServiceNemo check.
                        if (firstRow.Table.Columns.Contains("mCustomerServiceNemo"))
                        {
                            config.mCustomerServiceNemo = (string)firstRow["mCustomerServiceNemo"];
                            config.mCustomerServicePhone = (string)firstRow["mCustomerServicePhone"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mRecordingNotify"))
                        {
                            config.mRecordingNotify = (bool)firstRow["mRecordingNotify"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // mAPPassword guards the access point column and all SOCKS5 columns read
                        // with it.
                        if (firstRow.Table.Columns.Contains("mAPPassword"))
                        {
                            config.mAPPassword = (string)firstRow["mAPPassword"];
                            config.mAPIsOpened = (bool)firstRow["mAPIsOpened"];
                            config.mIsSocks5ProxySet = (bool)firstRow["mIsSocks5ProxySet"];
                            config.mSock5ProxyDomain = (string)firstRow["mSock5ProxyDomain"];
                            config.mSock5ProxyPort = (int)firstRow["mSock5ProxyPort"];
                            config.mSock5Username = (string)firstRow["mSock5Username"];
                            config.mSock5Password = (string)firstRow["mSock5Password"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mOnlyShowChairman"))
                        {
                            config.mOnlyShowChairman = (bool)firstRow["mOnlyShowChairman"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mDisplayNameSizeIndex"))
                        {
                            config.mDisplayNameSizeIndex = (int)firstRow["mDisplayNameSizeIndex"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mCanBeCalledIndex"))
                        {
                            config.mCanBeCalledIndex = (int)firstRow["mCanBeCalledIndex"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        if (firstRow.Table.Columns.Contains("mHdmiContentWithAudio"))
                        {
                            config.mHdmiContentWithAudio = (bool)firstRow["mHdmiContentWithAudio"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // mHttpPort and mHttpsPort are read as a pair; this is the last check
                        // before the rebuild decision.
                        if (firstRow.Table.Columns.Contains("mHttpPort"))
                        {
                            config.mHttpPort = (int)firstRow["mHttpPort"];
                            config.mHttpsPort = (int)firstRow["mHttpsPort"];
                        }
                        else
                        {
                            isHasNewRow = true;
                        }
                        // Example: a table created before mHttpPort existed fails the last check,
                        // so isHasNewRow is true. The table is then dropped, recreated by
                        // createNemoRoomConfigTable and refilled from config. The port fields keep
                        // their DBNemoRoomConfig defaults, and the next read finds whatever
                        // columns the recreated table has.
                        if(isHasNewRow)
                        {
                            delTableByTableName(nemoRoomConfigTableName);
                            this.createNemoRoomConfigTable();
                            // Passes false for clearCallRecord; if the fresh table has no row with
                            // this serial number, that false reaches clearNemoRoomConfig_priv on
                            // the insert path. Errors in this save are only logged, and config is
                            // returned anyway.
                            updateNemoRoomConfig_priv(config, false);
                        }
                        return config;
                    }
                    catch (Exception e)
                    {
                        // A failed cast or a missing grouped column lands here. The method then
                        // falls through to return null, and the rebuild is skipped if the failure
                        // happened before it.
                        log.Error("fill DBNemoRoomConfig error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the query or the DataSet fill also end in a null result.
                log.Error("DBNemoRoomConfig error: " + e);
            }
            return null;
        }

        /// <summary>
        /// Queues the removal of every camera preset through mHandler.postAction and returns
        /// nothing. Success or failure shows up only in the log.
        /// </summary>
        public void clearCameraPreset()
        {
            mHandler.postAction(()=>
                {
                    clearCameraPreset_priv();
                });
        }

        private void clearCameraPreset_priv()
        {
            try
            {
                string tableName = cameraPresetTableName;
                // No where clause, so every preset row for every location is removed.
                string act = "delete from " + tableName;
                using (OleDbCommand act_cmd = new OleDbCommand(act, this.GetOleDbConnection()))
                {
    
                int retVal = act_cmd.ExecuteNonQuery();
                // Deleting from an already empty table affects zero rows, and that case is also
                // logged as a failure.
                if (retVal <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }
                }
            }
            catch (Exception e)
            {
                log.Error("clear cameraPresetTable exception: " + e);
            }
        }

        /// <summary>
        /// Queues a preset delete. An index of -1 removes every preset stored for location; any
        /// other index removes the single preset keyed "location-index".
        /// </summary>
        public void delCameraPreSet(string location, int index)
        {
            mHandler.postAction(()=>
                {
                    delCameraPreset_priv(location, index);
                });
        }

        private void delCameraPreset_priv(string location, int index)
        {
            try
            {
                string tableName = cameraPresetTableName;
                string act = string.Empty;
                // Only -1 selects the delete-by-location form. Other negative numbers build an
                // ordinary key such as "front--2".
                if(-1 == index)
                {
                    act = "delete from " + tableName + " where location=@location";
                }
                else
                {
                    // This matches the key written by updateCameraPreset_priv, so location must be
                    // the exact text used when the preset was saved.
                    act = "delete from " + tableName + " where locationAndIndex=@key";
                }
                
                using (OleDbCommand act_cmd = new OleDbCommand(act, this.GetOleDbConnection()))
                {
                    if (-1 == index)
                    {
                        act_cmd.Parameters.AddWithValue("@location", location);
                    }
                    else
                    {
                        // Example: location "front" with index 2 gives the key "front-2".
                        act_cmd.Parameters.AddWithValue("@key", location + "-" + index.ToString());
                    }
                    int retVal = act_cmd.ExecuteNonQuery();
                    if (retVal <= 0)
                    {
                        // Zero rows removed, for example when the preset was never saved, is
                        // logged as a failure and nothing more.
                        log.Error("delete cameraPreset (" + location + "," + index.ToString() + ") failure");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("delete cameraPreset exception: " + e);
            }
        }

        /// <summary>
        /// Queues an insert or update of one preset through postAction and returns nothing. Errors
        /// are visible only in the log.
        /// </summary>
        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            mHandler.postAction(()=>
                {
                    updateCameraPreset_priv(location, index, config);
                });
        }

        private void updateCameraPreset_priv(string location, int index, DBCameraPresetInfo config, bool isRestoreOp = false)
        {
            try
            {
                string tableName = cameraPresetTableName;
                string act = "";
                // Example: "front" and 2 give "front-2". Location and index are also stored in
                // columns of their own, which is what lets a delete with index -1 match every
                // preset of a location.
                string key = location + "-" + index.ToString();
                bool isExist = IsEntryExisting(tableName, "locationAndIndex", key);
                if (isExist)
                {
                    // The square brackets let the statement name a column such as index, which is
                    // also an SQL keyword.
                    act = "update " + tableName + " set [location]=@location,[index]=@index"
                        + ",[panPos]=@panPos,[tiltPos]=@tiltPos"
                        + ",[zoomPos]=@zoomPos"
                        + ",[imagePath]=@imagePath where locationAndIndex=@key";
                }
                else
                {
                    act = "insert into " + tableName 
                        + " ([locationAndIndex], [location], [index], [panPos], [tiltPos], [zoomPos], [imagePath]) values (@key,@location,@index,@panPos,@tiltPos,@zoomPos,@imagePath)";
                }
                using(OleDbCommand act_cmd = new OleDbCommand(act, this.GetOleDbConnection()))
                {
                    // locationAndIndex is the first insert column, so @key goes first here; in the
                    // update it belongs to the trailing where clause and is added last.
                    if (!isExist)
                    {
                        act_cmd.Parameters.AddWithValue("@key", key);
                    }
                    act_cmd.Parameters.AddWithValue("@location", location);
                    act_cmd.Parameters.AddWithValue("@index", index);
                    act_cmd.Parameters.AddWithValue("@panPos", config.mCameraPanPos);
                    act_cmd.Parameters.AddWithValue("@tiltPos", config.mCameraTiltPos);
                    act_cmd.Parameters.AddWithValue("@zoomPos", config.mCameraZoomPos);
                    act_cmd.Parameters.AddWithValue("@imagePath", config.mCurPosImageCapturePath);
                    if (isExist)
                    {
                        act_cmd.Parameters.AddWithValue("@key", key);
                    }
        
                    // A zero count means the update matched no row or the insert added nothing; it
                    // is logged but not retried.
                    int retVal = act_cmd.ExecuteNonQuery();
                    if (retVal <= 0)
                    {
                        log.Error("add/update CameraPreset (" + key + ") failure");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("update CameraPreset exception: " + e);
            }
        }

        /// <summary>
        /// Returns all presets through sendAction, relying as getNemoRoomConfig does on the lambda
        /// having run when sendAction returns; otherwise null is returned. The outer string key and
        /// inner int key match the location and index the presets are saved under. The false
        /// argument goes to getCameraPresetDict_Priv.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> PresetDict = null;
            mHandler.sendAction(()=>
                {
                    PresetDict = getCameraPresetDict_Priv(false);
                });
            return PresetDict;
        }
    }
}
