/*
 * Keeps device settings in an Access file reached through OLE DB and the enterprise contact cache
 * in a SQLite file, both under the directory given to the constructor. The constructor fixes both
 * paths and connection strings, starts the handler and queues createTables, which builds the
 * Access tables and then the four contact tables. Access statements share one OleDbConnection,
 * which GetOleDbConnection opens on demand under a lock and closeOleDbConnection disposes.
 * ReCreateDB, RestoreFactory and ReCreateContactDB reset a store by deleting its file and
 * rerunning the same creation code, and shutdown closes the connection before stopping the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using VellaLix.Service;
using VellaLix.Utils;
using ADOX;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// DatabaseMgr 的构造、连接与建表部分: 本地配置存于 appDataPath 下的 Access 文件(OLE DB),
    /// 企业通讯录缓存存于 SQLite 文件; 所有数据库操作在 mHandler 线程上执行
    /// </summary>
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        private const DataTypeEnum S = DataTypeEnum.adVarWChar, L = DataTypeEnum.adLongVarWChar, I = DataTypeEnum.adInteger, B = DataTypeEnum.adBoolean;

        private readonly INemoServiceObserver mCallbacks;
        private readonly Handler mHandler;
        private readonly string mDBFile;
        private readonly string connectionString;
        private readonly string mSQLiteFile;
        private readonly string mSQLiteConnString;
        /// <summary>
        /// Re-entry guard: while a rebuild is in progress, a nested ReCreateContactDB call returns
        /// at once instead of deleting the file a second time.
        /// </summary>
        private bool mRecreatingContactDB = false;

        // 通讯录分页状态
        private readonly int mPageNum = 100;
        /// <summary>
        /// GetContactGroupMember copies this value into DeptName on every member it returns,
        /// whatever group is queried; it starts empty.
        /// </summary>
        private string mDepName = string.Empty;
        private string mRootId = string.Empty;
        private bool mRootEntLoaded = false;
        private readonly Dictionary<int, int> mDepPageIndexMap = new Dictionary<int, int>();
        private readonly Dictionary<int, int> mPrevDepPageIndexMap = new Dictionary<int, int>();
        private readonly Dictionary<int, int> mSoftEndPageIndexMap = new Dictionary<int, int>();
        private readonly Dictionary<int, int> mPrevSoftEndPageIndexMap = new Dictionary<int, int>();
        private readonly Dictionary<int, int> mHardEndPageIndexMap = new Dictionary<int, int>();
        private readonly Dictionary<int, int> mPrevHardEndPageIndexMap = new Dictionary<int, int>();
        private readonly List<int> mDepAddedList = new List<int>();
        private readonly List<int> mSoftEndAddedList = new List<int>();
        private readonly List<int> mHardEndAddedList = new List<int>();

        /// <summary>
        /// CreateDirectory does nothing when the directory already exists. The file names nemo.mdb
        /// and contact.db are fixed under it. Table creation is queued with postAction rather than
        /// run inline, so the constructor itself opens neither database.
        /// </summary>
        public DatabaseMgr(INemoServiceObserver observer, string appDataPath)
        {
            mCallbacks = observer;
            Directory.CreateDirectory(appDataPath);
            mDBFile = Path.Combine(appDataPath, "nemo.mdb");
            connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + mDBFile + ";";
            mSQLiteFile = Path.Combine(appDataPath, "contact.db");
            mSQLiteConnString = "Data Source=" + mSQLiteFile + ";";
            mHandler = new Handler(THREAD_NAME);
            mHandler.postAction(createTables);
        }

        /// <summary>
        /// Creates the shared connection on first use and reopens it whenever it is not Open, for
        /// example after closeOleDbConnection has set it to null. Callers in this class build
        /// commands on the returned object and do not dispose it. The lock keeps two threads from
        /// creating or opening it at the same time.
        /// </summary>
        private OleDbConnection GetOleDbConnection()
        {
            lock (_lockerConn)
            {
                if (_oleDbConnection == null)
                {
                    _oleDbConnection = new OleDbConnection(connectionString);
                }
                if (_oleDbConnection.State != ConnectionState.Open)
                {
                    _oleDbConnection.Open();
                }
                return _oleDbConnection;
            }
        }

        /// <summary>
        /// Drops the shared connection so the next GetOleDbConnection builds a new one; ReCreateDB
        /// calls it before deleting nemo.mdb, so later statements go to the recreated file.
        /// </summary>
        private void closeOleDbConnection()
        {
            lock (_lockerConn)
            {
                _oleDbConnection?.Dispose();
                _oleDbConnection = null;
            }
        }

        /// <summary>
        /// createAccessTable returns early for a table that already exists, so calling this on an
        /// intact database adds only the missing ones. Whichever creator first finds nemo.mdb
        /// absent creates the file.
        /// </summary>
        private void createTables()
        {
            createAccessTable(versionTableName, null, "version", I);
            createAccessTable(proxyTableName, null, "proxy", S);
            createAccessTable(utilityTableName, "utilityKey", "utilityKey", S, "utilityValue", S);
            createAccessTable(cameraPresetTableName, "locationAndIndex", "locationAndIndex", S, "location", S, "index", I,
                "panPos", I, "tiltPos", I, "zoomPos", I, "imagePath", S);
            createServerAddressTable();
            createNemoRoomConfigTable();
            createCameraSettingTable();
            createUsersTable();
            createUserCallHistory();
            createUserScheduleTable();
            createContactsDataTable();
            createContactsGroupDataTable();
            createContactsVersionTable();
            createAppSettingsTable();
            createAssistantPairTable();
            createCustomerConfigTable();
            createAutoRecallTable();
            createServerRouteTable();
            createCommonStringTable();
            createQRScanloginConfigTable();
            CreateEnterpriseDomainDBTable();
            CreateEnteringTone();
            CreateFirstExperience();
            CreateUserLoginAutoTable();
            CreateUserVirBgBeaFilInfoTable();
            CreateVirBgImgInfoTable();
            createContactTables();
        }

        /// <summary>
        /// Shared by createTables at startup and by ReCreateContactDB after contact.db has been
        /// deleted.
        /// </summary>
        private void createContactTables()
        {
            createContactMemberTable();
            createContactDepartmentTable();
            createContactGroupTable();
            createContactRoomsTable();
        }

        /// <summary>
        /// 建 Access 表; columns 为 列名, 类型 交替排列
        /// </summary>
        private void createAccessTable(string tableName, string keyColumn, params object[] columns)
        {
            try
            {
                // The file is created before the existence check so that the check and the later
                // Open have a database to work on; an existing table makes the call a no-op.
                Catalog catalog = new Catalog();
                if (!File.Exists(mDBFile))
                {
                    catalog.Create(connectionString);
                }
                if (IsTableExisting(tableName))
                {
                    return;
                }
                ADODB.Connection connection = new ADODB.Connection();
                connection.Open(connectionString, null, null, -1);
                catalog.ActiveConnection = connection;
                Table table = new Table();
                table.Name = tableName;
                // Columns are read in name/type pairs. For the version table, {"version", I} gives
                // one pass that appends an integer column named version. An odd-length array makes
                // columns[i + 1] throw on the last name, and the catch logs it.
                for (int i = 0; i < columns.Length; i += 2)
                {
                    table.Columns.Append((string)columns[i], (DataTypeEnum)columns[i + 1], 0);
                }
                // A null keyColumn leaves the table without a primary key, as for the version,
                // proxy and server-address tables.
                if (keyColumn != null)
                {
                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, keyColumn, null, null);
                }
                catalog.Tables.Append(table);
                connection.Close();
            }
            catch (Exception e)
            {
                // Failures are logged only, so createTables goes on to the next table.
                log.Error("create table " + tableName + " failure: " + e);
            }
        }

        private void createServerAddressTable()
        {
            createAccessTable(serverAddressTableName, null, "address", L, "httpPort", I, "httpsPort", I);
        }

        private void createCameraSettingTable()
        {
            // Keyed by mCameraKeyId, so each key value has at most one settings row.
            createAccessTable(cameraSettingTableName, "mCameraKeyId", "mCameraKeyId", S, "mSaturation", I, "mChroma", I, "mBrightness", I,
                "mContrast", I, "mAcutance", I, "mFlipVertical", B, "mBrightnessCap", I);
        }

        private void createNemoRoomConfigTable()
        {
            // Keyed by SN, so each SN value has at most one configuration row.
            createAccessTable(nemoRoomConfigTableName, "SN",
                "SN", S,
                "swversion", S,
                "hwversion", S,
                "devicename", S,
                "devicenumber", S,
                "serverAddress", S,
                "videoinputDev", S,
                "audioinputDev", S,
                "audiooutputDev", S,
                "language", S,
                "autoanswer", I,
                "isdhcp", B,
                "ipaddress", S,
                "gateway", S,
                "submask", I,
                "dns1", S,
                "dns2", S,
                "volume", I,
                "oobflag", B,
                "cameraAutoSwitchFlag", I,
                "dotDisturbIncall", B,
                "feccClosed", B,
                "Screenoffset_left", I,
                "Screenoffset_top", I,
                "Screenoffset_width", I,
                "Screenoffset_height", I,
                "layoutmode", S,
                "layoutbasemode", I,
                "mIsProxySet", B,
                "mProxyDomain", S,
                "mProxyPort", I,
                "mProxyAuthMode", S,
                "mIsUdpForwardSet", B,
                "mForwardDomain", S,
                "mForwarPort", I,
                "mDVIorVGA", S,
                "mMainWindowScreenIndex", I,
                "mMEHardSupportTouch", B,
                "mSoftKeyboradOpen", B,
                "mStartupOnReboot", B,
                "mEnabledAEDumper", B,
                "mLocalViewMirror", B,
                "mSysSleepTime", I,
                "mScreenSaversTime", I,
                "mOpen4KTest", B,
                "mInput1ECEnable", B,
                "mInput1MusicEnable", B,
                "mInput2Open", B,
                "mInput2MusicEnable", B,
                "mInput2MixOutput", B,
                "mCustomerExperienceNemo", S,
                "mCustomerServiceNemo", S,
                "mCustomerServicePhone", S,
                "mRecordingNotify", B,
                "mAPPassword", S,
                "mAPIsOpened", B,
                "mIsSocks5ProxySet", B,
                "mSock5ProxyDomain", S,
                "mSock5ProxyPort", I,
                "mSock5Username", S,
                "mSock5Password", S,
                "mOnlyShowChairman", B,
                "mDisplayNameSizeIndex", I,
                "mCanBeCalledIndex", I,
                "mHdmiContentWithAudio", B,
                "mHttpPort", I,
                "mHttpsPort", I);
        }

        /// <summary>
        /// 通讯录库损坏时删除 SQLite 文件并重建各表
        /// </summary>
        private void ReCreateContactDB()
        {
            if (mRecreatingContactDB) return;
            mRecreatingContactDB = true;
            try
            {
                // Clears pooled SQLite connections before the delete so that no pooled handle
                // keeps contact.db open while File.Delete runs.
                SQLiteConnection.ClearAllPools();
                File.Delete(mSQLiteFile);
                createContactTables();
            }
            catch (Exception e)
            {
                log.Error("ReCreateContactDB failure: " + e);
            }
            // Reset outside the try, so a rebuild that failed and was logged can be attempted
            // again.
            mRecreatingContactDB = false;
        }

        public void ReCreateDB()
        {
            // Runs on the handler thread. A failed delete is logged, and createTables then runs
            // against whatever file remains; it rebuilds the contact tables as well as the Access
            // tables.
            mHandler.sendAction(() =>
            {
                closeOleDbConnection();
                try
                {
                    File.Delete(mDBFile);
                }
                catch (Exception e)
                {
                    log.Error("delete database failure: " + e);
                }
                createTables();
            });
        }

        /// <summary>
        /// 恢复出厂: 清空本地配置库与通讯录缓存
        /// </summary>
        public void RestoreFactory()
        {
            // ReCreateDB rebuilds nemo.mdb (and the contact tables through createTables). The
            // second action then deletes contact.db and builds the contact tables again, empty.
            ReCreateDB();
            mHandler.sendAction(() => ReCreateContactDB());
        }

        public void shutdown()
        {
            // The close is handed to the handler before its shutdown, so the shared connection is
            // released on the thread that uses it.
            mHandler.sendAction(closeOleDbConnection);
            mHandler.shutdown();
        }
    }
}
