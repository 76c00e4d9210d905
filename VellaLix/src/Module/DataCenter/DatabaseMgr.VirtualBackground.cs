/*
 * Stores per-user settings for virtual backgrounds, beauty filters, annotation config and
 * auto-login records in a local Access database through OleDb, and builds the tables it needs on
 * demand with ADOX. Each read or write checks that its table exists (and for auto-login, that its
 * columns exist), creates it if not, then runs parameterised SQL on the connection from
 * GetOleDbConnection. Some public methods route their private counterparts through mHandler, while
 * the virtual-background methods run directly on the caller's thread. Failures are logged rather
 * than thrown, so callers see an empty, null or false result instead of an exception.
 */
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(DatabaseMgr).Name);

        /// <summary>
        /// table name define
        /// </summary>
        static string versionTableName = "version";

        /// <summary>
        /// Table names are pasted straight into SQL text, so each must stay a valid Access
        /// identifier; suffixes such as V1 or 12 are part of the stored name, and changing one
        /// makes the code open a different table.
        /// </summary>
        static string nemoRoomConfigTableName = "galvelioRoomConfig";
        static string customerConfigTableName = "customerConfig";
        static string cameraPresetTableName = "cameraPreset";
        static string cameraSettingTableName = "cameraSetting";
        static string cameraAutoSwitchTableName = "cameraAutoSwitch";
        static string serverAddressTableName = "serverAddress12";
        static string utilityTableName = "utility";
        static string usersTableName = "users";
        static string callHistoryTableName = "callHistory";
        static string scheduleInfoTableName = "scheduleInfoV1";
        static string appSettingsTableName = "appSettingsV2";
        static string contactsVersionTableName = "enterpriseVersionV1";
        static string contactsDataTableName = "enterpriseDataV1";
        static string contactsGroupDataTableName = "enterpriseGroupDataV1";
        static string proxyTableName = "proxyTableV0";
        static string autoReCallTableName = "autoRecall";
        static string serverRouteTableName = "serverRoute";
        static string commonStringTableName = "commonStringTable";
        static readonly string contactMemberTableName = "contact_member_table";
        static readonly string contactDepartmentTableName = "contact_department_table";
        static readonly string contactGroupTableName = "contact_group_table";
        static readonly string contactRoomsTableName = "contact_room_table";
        static string assistantPairTableName = "assistantPairInfo";

        /// <summary>
        /// Thread name.
        /// </summary>
        static readonly string THREAD_NAME = "DbMgrThread";

        static string autoScanLoginTableName = "scanLogin";

        static string enterpriseDomainTableName = "EntpriseDomain";

        static string enteringToneTableName = "EnteringTone";

        static string firstExperienceTableName = "FirstExperience";

        static string userLoginAutoTableName = "UserLoginAutoInfo";

        static string annotateInfoTableName = "AnnotateInfo";

        static string userVirBgBeautyFilterInfo = "VirBgBeautyFilterInfo";

        static string virBgImgInfo = "VirBgImgInfo";

        /// <summary>
        /// Shared connection state for the whole class; the methods in this file do not touch these
        /// fields directly and ask GetOleDbConnection for their OleDb connection.
        /// </summary>
        private static OleDbConnection _oleDbConnection = null;
        private static object _lockerConn = new object();

        /// <summary>
        /// OleDb binds "?" placeholders by position, so callers must add values in the same order
        /// as the placeholders appear in the SQL. A null value is stored as an empty string, so
        /// null and "" cannot be told apart once written.
        /// </summary>
        private static void addTextParameter(OleDbCommand cmd, string value)
        {
            cmd.Parameters.AddWithValue("?", value ?? string.Empty);
        }

        /// <summary>
        /// Upserts the auto-login row keyed by user name and password, calling
        /// CreateUserLoginAutoTable_priv first if the table or any of its four columns is missing.
        /// An existing row always gets the new loginResponseInfo, but its startTime is only
        /// replaced when the new start is more than 15 days after the stored one: a stored start 16
        /// days earlier is overwritten, one 3 days earlier is kept. Results and errors are only
        /// logged.
        /// </summary>
        private void upadteOrAddUserAutoLoginInfo_priv(string username, string pwd, DateTime startTime, string loginResponseInfo)
        {
            string tableName = userLoginAutoTableName;
            try
            {
                if (!IsTableExisting(tableName) || !CheckField(tableName, "user") || !CheckField(tableName, "password")
                    || !CheckField(tableName, "startTime") || !CheckField(tableName, "loginResponseInfo"))
                {
                    CreateUserLoginAutoTable_priv();
                }
                string cmdText = "";
                // startTime is stored as text in this pattern, not as a date column value.
                string timestampFormat = "yyyy-MM-dd HH:mm:ss";
                var info = getUserAutoLoginInfo_priv(username, pwd);
                OleDbCommand cmd = new OleDbCommand();
                if (info != null)
                {
                    // Compares total seconds: 15 days is 1,296,000 seconds, and only a gap
                    // strictly greater than that refreshes startTime.
                    if ((startTime - info.startTime).TotalSeconds > new TimeSpan(15, 0, 0, 0).TotalSeconds)
                    {
                        cmdText = "update " + tableName + " set loginResponseInfo=?,startTime=?  where user=? and password=?";
                        addTextParameter(cmd, loginResponseInfo);
                        addTextParameter(cmd, startTime.ToString(timestampFormat));
                    }
                    else
                    {
                        cmdText = "update " + tableName + " set loginResponseInfo=?  where user=? and password=?";
                        addTextParameter(cmd, loginResponseInfo);
                    }
                    // The WHERE values come last in both update variants, matching the positional
                    // order of the placeholders.
                    addTextParameter(cmd, username);
                    addTextParameter(cmd, pwd);
                }
                else
                {
                    // Parameter order follows the bracketed column list: user, password,
                    // startTime, loginResponseInfo.
                    cmdText = "insert into " + tableName + " ([user],[password],[startTime],[loginResponseInfo])  values (?,?,?,?)";
                    addTextParameter(cmd, username);
                    addTextParameter(cmd, pwd);
                    addTextParameter(cmd, startTime.ToString(timestampFormat));
                    addTextParameter(cmd, loginResponseInfo);
                }

                cmd.CommandText = cmdText;
                cmd.Connection = GetOleDbConnection();

                int result = cmd.ExecuteNonQuery();
                // A zero count means no row matched or was inserted; the method has no return
                // value, so this is only logged.
                if (!(result > 0))
                {
                    log.Error("upadteOrAddUserAutoLoginInfo_priv failure");
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("upadteOrAddUserAutoLoginInfo_priv error:{0}", ex));
            }
        }

        /// <summary>
        /// Queues the delete through mHandler.postAction and gives the caller no result.
        /// </summary>
        public void DelteAllUserLoginAutoInfo()
        {
            mHandler.postAction(() => { DelteAllUserLoginAutoInfo_priv(); });
        }

        private void DelteAllUserLoginAutoInfo_priv()
        {
            string tableName = userLoginAutoTableName;
            try
            {
                // If the table or any expected column is missing there is nothing valid to clear,
                // so it returns without creating the table.
                if (!IsTableExisting(tableName) || !CheckField(tableName, "user") || !CheckField(tableName, "password")
                    || !CheckField(tableName, "startTime") || !CheckField(tableName, "loginResponseInfo"))
                {
                    return;
                }

                // Access syntax that removes every row; on an already empty table ExecuteNonQuery
                // returns 0 and the failure message is still logged.
                string cmdText = "delete * from " + tableName;

                OleDbCommand cmd = new OleDbCommand(cmdText, GetOleDbConnection());

                int result = cmd.ExecuteNonQuery();
                if (!(result > 0))
                {
                    log.Error("DelteAllUserLoginAutoInfo_priv failure");
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("DelteAllUserLoginAutoInfo_priv error:{0}", ex));
            }
        }

        /// <summary>
        /// Reads the annotation config through mHandler.sendAction; the caller gets whatever the
        /// delegate assigned by the time sendAction returns, string.Empty if it never ran.
        /// </summary>
        public string getDbAnnotateInfo()
        {
            string config = string.Empty;

            mHandler.sendAction(() =>
            {
                config = getAnnotateInfo_Priv();
            });

            return config;
        }

        private string getAnnotateInfo_Priv()
        {
            return getStringFromDB(annotateInfoTableName);
        }

        /// <summary>
        /// Treats the table as holding a single value: ExecuteScalar yields the first column of the
        /// first row. An empty table makes it return null, and casting null to string leaves the
        /// result null rather than string.Empty; a query error or a non-string value is logged and
        /// string.Empty is returned.
        /// </summary>
        private string getStringFromDB(string tableName)
        {
            string result = string.Empty;

            try
            {
                string commandtext = "select * from " + tableName;

                OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection());

                result = (string)cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                log.Error("error: " + ex);
            }

            return result;
        }


        /// <summary>
        /// Writes the annotation config through mHandler.sendAction; isDefault forces an insert
        /// instead of an update.
        /// </summary>
        public void UpdateAnnotateInfo(string info, bool isDefault = false)
        {
            mHandler.sendAction(() =>
            {
                UpdateAnnotateInfo_Priv(info, isDefault);
            });
        }

        private void UpdateAnnotateInfo_Priv(string info, bool isDefault)
        {
            updateStringInfo_Priv(info, annotateInfoTableName, isDefault);
        }

        /// <summary>
        /// Keeps a one-value config table: creates the table if absent, reads its current value,
        /// then inserts when there is no value yet or the caller passed isDefault, and otherwise
        /// updates. The update has no WHERE clause, so it rewrites ConfigInfo in every row.
        /// </summary>
        private void updateStringInfo_Priv(string info, string tabldeName, bool isDefault = false)
        {
            try
            {
                if (!IsTableExisting(tabldeName))
                {
                    createConfigInfoTable(tabldeName);
                }

                string commandtext = "select * from " + tabldeName;

                OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection());

                var configInfo = (string)cmd.ExecuteScalar();
                // With no stored value an update would have no row to change, so an insert is used
                // instead.
                if (string.IsNullOrEmpty(configInfo))
                {
                    isDefault = true;
                }

                commandtext = "";
                if (isDefault)
                {
                    commandtext = "insert into " + tabldeName + " ([ConfigInfo]) values (?)";
                }
                else
                {
                    commandtext = "update " + tabldeName + " set [ConfigInfo]=?";
                }
                cmd = new OleDbCommand(commandtext, GetOleDbConnection());
                addTextParameter(cmd, info);

                int result = cmd.ExecuteNonQuery();
                if (!(result > 0))
                {
                    log.Error("update " + tabldeName + " info failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update " + tabldeName + " info failure: " + ex);
            }
        }

        /// <summary>
        /// Creates the Access file if it does not exist, then adds a table with one long text
        /// column, ConfigInfo, which is also the primary key, so two rows cannot share a value. The
        /// ADODB connection is opened only to give the catalog an active connection and is closed
        /// after the table is appended.
        /// </summary>
        private void createConfigInfoTable(string tabldeName)
        {
            try
            {
                ADOX.Catalog objCatalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objCatalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(tabldeName))
                {
                    ADODB.Connection connection = new ADODB.Connection();
                    connection.Open(connectionString);
                    objCatalog.ActiveConnection = connection;
                    ADOX.Table table = new ADOX.Table();
                    table.Name = tabldeName;
                    ADOX.Column columnName = new ADOX.Column();
                    columnName.Name = "ConfigInfo";
                    columnName.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnName, columnName.Type, 0);
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, columnName);
                    objCatalog.Tables.Append(table);
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create " + tabldeName + " table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Builds the beauty-filter table: userid (long text, primary key) followed by info (long
        /// text). The key allows one row per userid, which UpdateOrAddUserVirBgBeautyFilterInfo
        /// relies on when it chooses between insert and update.
        /// </summary>
        private void CreateUserVirBgBeaFilInfoTable()
        {
            try
            {
                ADOX.Catalog objCatalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objCatalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(userVirBgBeautyFilterInfo))
                {
                    ADODB.Connection connection = new ADODB.Connection();
                    connection.Open(connectionString);
                    objCatalog.ActiveConnection = connection;
                    ADOX.Table table = new ADOX.Table();
                    table.Name = userVirBgBeautyFilterInfo;
                    ADOX.Column columnName = new ADOX.Column();
                    columnName.Name = "userid";
                    columnName.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnName, columnName.Type, 0);
                    ADOX.Column columnInfo = new ADOX.Column();
                    columnInfo.Name = "info";
                    columnInfo.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnInfo, columnInfo.Type, 0);
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, columnName);
                    objCatalog.Tables.Append(table);
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create " + userVirBgBeautyFilterInfo + " table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Upserts the filter info for one user on the caller's thread, creating the table if
        /// needed. Returns true only when the insert or update affected at least one row; false on
        /// zero rows or any exception.
        /// </summary>
        public bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info)
        {
            bool result = false;

            string tName = userVirBgBeautyFilterInfo;
            try
            {
                if (!IsTableExisting(tName))
                {
                    CreateUserVirBgBeaFilInfoTable();
                }

                // select * with ExecuteScalar returns the first column, which in the table built
                // here is userid itself, so a non-empty value only signals that the row exists.
                string commandtext = "select * from " + tName + " where userid=?";
                using (OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection()))
                {
                    addTextParameter(cmd, userid);
                    var configInfo = (string)cmd.ExecuteScalar();
                    // The same command is reused for the write, so the lookup parameter must be
                    // cleared before the new ones are added in the new statement's order.
                    cmd.Parameters.Clear();
                    if(string.IsNullOrEmpty(configInfo))
                    {
                        commandtext = "insert into " + tName + " ([userid],[info]) values (?,?)";
                        addTextParameter(cmd, userid);
                        addTextParameter(cmd, info);
                    }
                    else
                    {
                        // Here info is bound before userid because the SET placeholder precedes
                        // the WHERE placeholder.
                        commandtext = "update " + tName + " set [info]=? where userid=?";
                        addTextParameter(cmd, info);
                        addTextParameter(cmd, userid);
                    }
                    cmd.CommandText = commandtext;

                    int effect = cmd.ExecuteNonQuery();
                    result = effect > 0;
                    if (!result)
                    {
                        log.Warn("update or add " + tName + " info failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("update or add " + tName + " info failure: " + ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the stored info for a user, creating the table if it is missing. With no
        /// matching row ExecuteScalar gives null and the method returns null with a warning; on an
        /// exception it logs an error and returns string.Empty.
        /// </summary>
        public string GetUserVirBgBeautyFilterInfo(string userid)
        {
            string info = string.Empty;

            string tName = userVirBgBeautyFilterInfo;
            try
            {
                if (!IsTableExisting(tName))
                {
                    CreateUserVirBgBeaFilInfoTable();
                }

                string commandtext = "select info from " + tName + " where userid=?";
                using (OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection()))
                {
                    addTextParameter(cmd, userid);
                    info = (string)cmd.ExecuteScalar();
                    if(string.IsNullOrWhiteSpace(info))
                    {
                        log.Warn("get data from " + tName + " failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("get data from " + tName + " failure: " + ex);
            }

            return info;
        }

        /// <summary>
        /// Builds the uploaded-image table with userid, guid and path columns, all long text, and
        /// no primary key, so several images per user are allowed and nothing stops a duplicate
        /// userid and guid pair.
        /// </summary>
        private void CreateVirBgImgInfoTable()
        {
            string tName = virBgImgInfo;
            try
            {
                ADOX.Catalog objCatalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objCatalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(tName))
                {
                    ADODB.Connection connection = new ADODB.Connection();
                    connection.Open(connectionString);
                    objCatalog.ActiveConnection = connection;
                    ADOX.Table table = new ADOX.Table();
                    table.Name = tName;
                    ADOX.Column columnUserId = new ADOX.Column();
                    columnUserId.Name = "userid";
                    columnUserId.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnUserId, columnUserId.Type, 0);
                    ADOX.Column columnGuid = new ADOX.Column();
                    columnGuid.Name = "guid";
                    columnGuid.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnGuid, columnGuid.Type, 0);
                    ADOX.Column columnPath = new ADOX.Column();
                    columnPath.Name = "path";
                    columnPath.Type = ADOX.DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(columnPath, columnPath.Type, 0);

                    objCatalog.Tables.Append(table);
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create " + tName + " table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Always inserts a new row without checking for an existing one; values are bound in the
        /// column-list order userid, path, guid, which differs from the argument order.
        /// </summary>
        public bool AddVirBgImgInfo(string userid, string imgPath, string imgGuid)
        {
            bool result = false;

            string tName = virBgImgInfo;
            try
            {
                if (!IsTableExisting(tName))
                {
                    CreateVirBgImgInfoTable();
                }

                string commandtext = "insert into " + tName + " ([userid],[path],[guid]) values (?,?,?)";
                using (OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection()))
                {
                    addTextParameter(cmd, userid);
                    addTextParameter(cmd, imgPath);
                    addTextParameter(cmd, imgGuid);
                    int effect = cmd.ExecuteNonQuery();
                    result = effect > 0;
                    if (!result)
                    {
                        log.Warn("add " + tName + " info failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("add " + tName + " info failure: " + ex);
            }

            return result;
        }

        /// <summary>
        /// Deletes every row matching both userid and guid. When the table did not exist it is
        /// created and true is returned, since there was nothing to delete; otherwise true means at
        /// least one row was removed.
        /// </summary>
        public bool DelUserVirBgImgInfo(string userid, string imgGuid)
        {
            bool result = false;

            string tName = virBgImgInfo;
            try
            {
                if (!IsTableExisting(tName))
                {
                    CreateVirBgImgInfoTable();
                    return true;
                }

                string commandtext = "delete from " + tName + " where userid=? and guid=?";
                using (OleDbCommand cmd = new OleDbCommand(commandtext, GetOleDbConnection()))
                {
                    addTextParameter(cmd, userid);
                    addTextParameter(cmd, imgGuid);
                    int effect = cmd.ExecuteNonQuery();
                    result = effect > 0;
                    if (!result)
                    {
                        log.Error("delete or add " + tName + " info failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("delete or add " + tName + " info failure: " + ex);
            }

            return result;
        }

        /// <summary>
        /// Lists all uploaded images for a user, creating the table if needed. Returns an empty
        /// list, never null, when there are no rows or the query fails.
        /// </summary>
        public List<UserUploadImgInfo> GetUserUploadVirBgImgs(string userid)
        {
            log.Info("--GetUserUploadVirBgImgs-- userid:" + userid);

            List<UserUploadImgInfo> uploadImgs = new List<UserUploadImgInfo>();

            string tName = virBgImgInfo;
            try
            {
                if (!IsTableExisting(tName))
                {
                    CreateVirBgImgInfoTable();
                }

                string commandtext = "select * from " + tName + " where userid=?";
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(commandtext, GetOleDbConnection()))
                {
                    addTextParameter(adapter.SelectCommand, userid);
                    DataSet dataSet = new DataSet();
                    // The name given to the DataTable is only a key inside this local DataSet;
                    // Fill and the Tables lookup below must use the same name.
                    adapter.Fill(dataSet, usersTableName);

                    foreach (DataRow row in dataSet.Tables[usersTableName].Rows)
                    {
                        try
                        {
                            UserUploadImgInfo imgInfo = new UserUploadImgInfo();
                            // A database null comes back as DBNull, whose ToString is empty, so
                            // missing values become "" rather than null; a row that fails to
                            // convert is logged and skipped.
                            imgInfo.UserId = row["userid"]?.ToString();
                            imgInfo.Guid = row["guid"]?.ToString();
                            imgInfo.Path = row["path"]?.ToString();
                            uploadImgs.Add(imgInfo);
                        }
                        catch (Exception ex)
                        {
                            log.Error("fill userlist error: " + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("error: " + ex);
            }

            return uploadImgs;
        }
    }
}
