/*
 * Persists a few settings in an Access database through OleDb and ADOX, and keeps contact data in
 * SQLite. Each public entry point that goes through mHandler.sendAction runs its matching _Priv
 * method inside the queued action, and getters return whatever that action assigned to a local
 * before sendAction returned. The Access side stores a server-route config and an auto-recall
 * config as single JSON rows, Base64-encoded UTF-8 strings by key, and a paired device address.
 * The create* methods build a table only when it is missing. The contact methods open their own
 * SQLite connection per call and insert rows built by reflection from objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter {
	partial class DatabaseMgr : IDatabaseMgr
	{
        public DBAutoRecallInfo getAutoRecallInfo()
        {
            // Stays null if the queued action has not run by the time sendAction returns, so the
            // caller then receives null instead of a default object.
            DBAutoRecallInfo autoRecallInfo = null;
            mHandler.sendAction(() => { autoRecallInfo = getAutoRecallInfo_Priv(false); });
            return autoRecallInfo;
        }

        /// <summary>
        /// Reads the first column of the first row and deserializes it as JSON. No rows, a NULL
        /// cell, a failed query or bad JSON all end in a fresh default DBAutoRecallInfo rather than
        /// null.
        /// </summary>
        private DBAutoRecallInfo getAutoRecallInfo_Priv(bool isRestoreOp = false)
        {
            string strResult = string.Empty;
            string strSQL = "";
            strSQL = "select * from " + autoReCallTableName;

            OleDbCommand objCommand = null;
            try
            {
                objCommand = new OleDbCommand(strSQL, GetOleDbConnection());
                // ExecuteScalar returns null when the table has no rows, which leaves strResult
                // null. A DBNull cell makes the string cast throw, which the catch logs, leaving
                // strResult empty.
                strResult = (string)objCommand.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            if (strResult != null && strResult.Length > 0)
            {
                try
                {
                    return (DBAutoRecallInfo)JsonUtil.toObject(strResult, typeof(DBAutoRecallInfo));
                }
                catch (Exception e)
                {
                    log.Error("error: " + e);
                }
            }
            return new DBAutoRecallInfo();
        }

        #region "ServerRouteTables"
        /// <summary>
        /// Creates the Access file when it does not exist, then adds the route table with one
        /// primary-key text column. Right after that it seeds the table with one row holding a
        /// default config.
        /// </summary>
        private void createServerRouteTable()
        {
            try
            {
                ADOX.Catalog objADOXCatalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        // A failure here is only logged; the table check below still runs and may
                        // throw, which lands in the outer catch.
                        objADOXCatalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(serverRouteTableName))
                {
                    ADODB.Connection objConnection = new ADODB.Connection();
                    objConnection.Open(connectionString, null, null, (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    objADOXCatalog.ActiveConnection = objConnection;

                    ADOX.Table objTable = new ADOX.Table();
                    objTable.Name = serverRouteTableName;

                    ADOX.Column objColumn = new ADOX.Column();
                    objColumn.Name = "serverRoute";
                    objColumn.Type = ADOX.DataTypeEnum.adVarWChar;
                    // A defined size of 0 is passed, leaving the column length to the provider
                    // default.
                    objTable.Columns.Append(objColumn, objColumn.Type, 0);

                    objTable.Keys.Append("FirstTablePrimaryKey",
                        ADOX.KeyTypeEnum.adKeyPrimary, objColumn, null, null);

                    objADOXCatalog.Tables.Append(objTable);

                    // The ADODB connection is closed before the seed insert, which runs over the
                    // separate OleDb connection from GetOleDbConnection.
                    objConnection.Close();

                    DBServerRouteConfig info = new DBServerRouteConfig();
                    // The seed row matters because the non-default update has no WHERE clause and
                    // only changes rows that already exist. Without this insert, later updates
                    // would affect 0 rows and store nothing.
                    updateServerRouteInfo_Priv(info, true);
                }
            }
            catch (Exception e)
            {
                log.Error("create serverRoute table failure: ex" + e);
            }
        }

        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false)
        {
            mHandler.sendAction(() => { updateServerRouteInfo_Priv(info, isDefault); });
        }

        /// <summary>
        /// With isDefault the config is inserted as a new row; otherwise every row in the table is
        /// overwritten with the new JSON. An empty table makes the update affect 0 rows, which is
        /// logged and leaves nothing stored.
        /// </summary>
        private void updateServerRouteInfo_Priv(DBServerRouteConfig info, bool isDefault = false)
        {
            try
            {
                string strJson = JsonUtil.toJson(info);
                string strSQL = "";
                if (isDefault)
                {
                    strSQL = "insert into " + serverRouteTableName + " ([serverRoute]) values (@serverRoute)";
                }
                else
                {
                    strSQL = "update " + serverRouteTableName + " set [serverRoute]=@serverRoute";
                }
                OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection());
                // A null JSON result is stored as an empty string, which getServerRouteInfo_Priv
                // then reads back as a default config.
                objCommand.Parameters.AddWithValue("@serverRoute", strJson ?? string.Empty);
                int iRet = objCommand.ExecuteNonQuery();
                if (iRet <= 0)
                {
                    log.Error("update serverRoute info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update serverRoute info failure: " + e);
            }
        }

        public void deleteServerRouteInfo()
        {
            mHandler.sendAction(() => { deleteServerRouteInfo_Priv(); });
        }

        /// <summary>
        /// Removes all rows. Afterwards updateServerRouteInfo with isDefault false has nothing to
        /// change until a row is inserted again, and reads return a default config. An already
        /// empty table affects 0 rows and is logged as a failure.
        /// </summary>
        private void deleteServerRouteInfo_Priv()
        {
            try
            {
                string strSQL = "delete from " + serverRouteTableName;
                OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection());
                int iRet = objCommand.ExecuteNonQuery();
                if (iRet <= 0)
                {
                    log.Error("delete serverRoute info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete serverRoute info failure: " + e);
            }
        }

        public DBServerRouteConfig getServerRouteInfo()
        {
            DBServerRouteConfig config = null;
            // As with the auto-recall getter, config stays null if the action has not run when
            // sendAction returns.
            mHandler.sendAction(() => { config = getServerRouteInfo_Priv(); });
            return config;
        }

        /// <summary>
        /// Same read path as getAutoRecallInfo_Priv: first cell only, and a default
        /// DBServerRouteConfig on no row, NULL, query error or bad JSON.
        /// </summary>
        private DBServerRouteConfig getServerRouteInfo_Priv()
        {
            string strResult = string.Empty;
            string strSQL = "";
            strSQL = "select * from " + serverRouteTableName;

            OleDbCommand objCommand = null;
            try
            {
                objCommand = new OleDbCommand(strSQL, GetOleDbConnection());
                strResult = (string)objCommand.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            if (strResult != null && strResult.Length > 0)
            {
                try
                {
                    return (DBServerRouteConfig)JsonUtil.toObject(strResult, typeof(DBServerRouteConfig));
                }
                catch (Exception e)
                {
                    log.Error("error: " + e);
                }
            }
            return new DBServerRouteConfig();
        }
        #endregion

        #region "CommonStringTables"
        /// <summary>
        /// Builds a key/value table only when it is missing. The key is a primary-key text column,
        /// so each key holds at most one row. The value is a long text column so that large encoded
        /// strings fit.
        /// </summary>
        private void createCommonStringTable(bool isRestoreOp = false)
        {
            try
            {
                ADOX.Catalog objADOXCatalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objADOXCatalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(commonStringTableName))
                {
                    ADODB.Connection objConnection = new ADODB.Connection();
                    objConnection.Open(connectionString, null, null, (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    objADOXCatalog.ActiveConnection = objConnection;

                    ADOX.Table objTable = new ADOX.Table();
                    objTable.Name = commonStringTableName;

                    ADOX.Column objColumn = new ADOX.Column();
                    objColumn.Name = "commonStringKey";
                    objColumn.Type = ADOX.DataTypeEnum.adVarWChar;
                    objTable.Columns.Append(objColumn, objColumn.Type, 0);

                    objTable.Keys.Append("FirstTablePrimaryKey",
                        ADOX.KeyTypeEnum.adKeyPrimary, objColumn, null, null);

                    // The value column is appended after the key has already been made the primary
                    // key, so only commonStringKey takes part in the key.
                    objTable.Columns.Append("commonString", ADOX.DataTypeEnum.adLongVarWChar, 0);

                    objADOXCatalog.Tables.Append(objTable);

                    objConnection.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create commonString table failure: ex" + e + ", isRestoreOp: " + isRestoreOp);
            }
        }

        /// <summary>
        /// The value is encoded on the caller's thread before queuing: UTF-8 bytes without a BOM,
        /// then Base64. For example, "hi" becomes bytes 0x68 0x69 and is stored as "aGk=". A null
        /// value throws from GetBytes, which sits outside the try, before anything is queued.
        /// </summary>
        public void updateCommonStringInfo(string key, string value, bool isRestoreOp = false)
        {
            string strValue = "";
            UTF8Encoding utf8 = new UTF8Encoding(false);
            byte[] encodedBytes = utf8.GetBytes(value);
            try
            {
                strValue = Convert.ToBase64String(encodedBytes);
            }
            catch
            {
                // If encoding fails the raw text is stored. getCommonStringInfo then fails to
                // Base64-decode it, logs the error and returns it unchanged.
                strValue = value;
            }
            mHandler.sendAction(() => { updateCommonStringInfo_Priv(key, strValue, isRestoreOp); });
        }

        /// <summary>
        /// Chooses between insert and update by first checking whether the key already has a row,
        /// since the primary key rejects a second insert for the same key.
        /// </summary>
        private void updateCommonStringInfo_Priv(string key, string value, bool isRestoreOp = false)
        {
            try
            {
                string strTableName = commonStringTableName;
                string strSQL = "";
                bool bExisted = IsEntryExisting(strTableName, "commonStringKey", key);
                if (!bExisted)
                {
                    strSQL = "insert into " + strTableName + " ([commonStringKey], [commonString]) values (@key,@commonString)";
                }
                else
                {
                    strSQL = "update " + strTableName + " set [commonString]=@commonString where commonStringKey=@key";
                }
                OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection());
                // OleDb binds parameters by position, not by name, so the order they are added
                // must match the order of the placeholders in each statement. In the update,
                // @commonString comes before @key; in the insert, @key comes first.
                if (bExisted)
                {
                    objCommand.Parameters.AddWithValue("@commonString", value);
                    objCommand.Parameters.AddWithValue("@key", key);
                }
                else
                {
                    objCommand.Parameters.AddWithValue("@key", key);
                    objCommand.Parameters.AddWithValue("@commonString", value);
                }
                int iRet = objCommand.ExecuteNonQuery();
                // A 0 row count, which should not happen once the existence check has passed, is
                // only logged and never thrown.
                if (iRet <= 0)
                {
                    log.Error("add/update (" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update CommonString info failure: " + e + ", isRestoreOp: " + isRestoreOp);
            }
        }

        //string key used to decide which row will be read
        public string getCommonStringInfo(string key, bool isRestoreOp = false)
        {
            string info = string.Empty;
            mHandler.sendAction(() => { info = getCommonStringInfo_Priv(key, isRestoreOp); });

            try
            {
                byte[] encodedBytes = Convert.FromBase64String(info);
                UTF8Encoding utf8 = new UTF8Encoding(false);
                info = utf8.GetString(encodedBytes);
            }
            catch (Exception e)
            {
                log.Error("getCommonStringInfo error:" + e.Message);
            }

            return info;
        }

        //string key used to decide which row will be read
        private string getCommonStringInfo_Priv(string key, bool isRestoreOp = false)
        {
            string strJson = string.Empty;
            try
            {
                OleDbParameter[] sqlPara = {
                                               new OleDbParameter("@Key",key),
                                           };
                string strTableName = commonStringTableName;
                string strSQL = "select * from " + strTableName + " where commonStringKey=@Key;";
                using (OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection()))
                {
                    objCommand.Parameters.AddRange(sqlPara);
                    using (OleDbDataAdapter oleDA = new OleDbDataAdapter(objCommand))
                    {
                        DataSet dataSet = new DataSet();
                        oleDA.Fill(dataSet, strTableName);
                        DataRowCollection rows = dataSet.Tables[strTableName].Rows;
                        foreach (DataRow row in rows)
                        {
                            DataColumnCollection columns = row.Table.Columns;
                            if (columns.Contains("commonString"))
                            {
                                // A NULL cell makes this cast throw. The catch logs it and returns
                                // whatever strJson held, which is empty.
                                strJson = (string)row["commonString"];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e + ", key: " + key + ", isRestoreOp: " + isRestoreOp);
            }
            return strJson;
        }
        #endregion

        #region "outSidePairRcmsTables"
        /// <summary>
        /// Empties the pair table with Access's "delete *" form. It runs directly on the calling
        /// thread; updatePairDeviceAddr is the caller that runs it inside the queued action.
        /// </summary>
        public void clearPairDeviceAddr_Priv()
        {
            try
            {
                string strTableName = assistantPairTableName;
                string strSQL = "delete * from " + strTableName;
                using (OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection()))
                {
                    int iRet = objCommand.ExecuteNonQuery();
                    // An already empty table deletes 0 rows and is logged as a failure, although
                    // nothing went wrong.
                    if (iRet <= 0)
                    {
                        log.Error("clear assistantPair failure");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("clear user assistantPair exception: " + e);
            }
        }

        public void updatePairDeviceAddr(string deviceAddr)
        {
            // Clearing and inserting happen in the same queued action, so the table is left
            // holding just the new address. Reversing the two calls would delete the address that
            // was just written.
            mHandler.sendAction(() =>
            {
                clearPairDeviceAddr_Priv();
                updatePairDeviceAddr_Priv(deviceAddr);
            });
        }

        /// <summary>
        /// Inserts one address row with no existence check, so calling it alone without the clear
        /// adds another row.
        /// </summary>
        public void updatePairDeviceAddr_Priv(string deviceAddr)
        {
            try
            {
                string strTableName = assistantPairTableName;
                string strSQL = "";
                strSQL = "insert into " + strTableName + " ([deviceAddr]) values (@deviceAddr)";

                using (OleDbCommand objCommand = new OleDbCommand(strSQL, GetOleDbConnection()))
                {
                    objCommand.Parameters.AddWithValue("@deviceAddr", deviceAddr);
                    int iRet = objCommand.ExecuteNonQuery();
                    if (iRet <= 0)
                    {
                        log.Error("add/update (" + deviceAddr + ") failure");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("update deviceAddr info failure: " + e);
            }
        }

        public string getPairDeviceAddr()
        {
            string info = string.Empty;
            mHandler.sendAction(() => { info = getPairDeviceAddr_Priv(); });
            return info;
        }

        /// <summary>
        /// Returns the deviceAddr of the last row read, or an empty string when the table is empty
        /// or the query fails. A NULL address makes the cast throw, which the catch logs.
        /// </summary>
        private string getPairDeviceAddr_Priv()
        {
            string strJson = string.Empty;
            try
            {
                string strTableName = assistantPairTableName;
                string strSQL = "select * from " + strTableName;
                OleDbConnection conn = GetOleDbConnection();
                using (OleDbDataAdapter oleDA = new OleDbDataAdapter(strSQL, conn))
                {
                    DataSet dataSet = new DataSet();
                    oleDA.Fill(dataSet, strTableName);
                    DataRowCollection rows = dataSet.Tables[strTableName].Rows;
                    foreach (DataRow row in rows)
                    {
                        DataColumnCollection columns = row.Table.Columns;
                        if (columns.Contains("deviceAddr"))
                        {
                            strJson = (string)row["deviceAddr"];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return strJson;
        }
        #endregion

        /// <summary>
        /// Logs system memory figures from the Win32 GlobalMemoryStatusEx call. That API requires
        /// dwLength to hold the structure size before the call, which is why it is set first.
        /// </summary>
        private void printMemoryUsage()
        {
            User32.MEMORYSTATUSEX stat = new User32.MEMORYSTATUSEX();
            stat.dwLength = (UInt32)Marshal.SizeOf(typeof(User32.MEMORYSTATUSEX));
            User32.GlobalMemoryStatusEx(stat);
            log.Info("The Memory status is: " + stat.ToString());
        }

        #region "ContactReleated"
        /// <summary>
        /// Maps every public instance property that has a public getter to its current value, keyed
        /// by property name. helper.Insert uses this map as column/value pairs, so the property
        /// names of the row classes must match the column names of the target table.
        /// </summary>
        private static Dictionary<string, Object> ToMap(Object o)
        {
            Dictionary<string, Object> map = new Dictionary<string, Object>();
            Type type = o.GetType();
            PropertyInfo[] propertyInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in propertyInfos)
            {
                MethodInfo getMethod = p.GetGetMethod();
                if (getMethod != null && getMethod.IsPublic)
                {
                    // Dictionary.Add would throw on a repeated name, and invoking with no
                    // arguments would throw for an indexer property. Either exception propagates
                    // to the caller.
                    map.Add(p.Name, getMethod.Invoke(o, new Object[] { }));
                }
            }
            return map;
        }

        /// <summary>
        /// Opens its own SQLite connection and creates the group table only if it is missing; an
        /// existing table is left untouched. Any exception is logged and followed by
        /// ReCreateContactDB.
        /// </summary>
        private void createContactGroupTable()
        {
            log.Info("---DB--- createContactsGroupTable");
            try
            {
                using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand objCommand = new SQLiteCommand())
                    {
                        objConnection.Open();
                        objCommand.Connection = objConnection;
                        SQLiteHelper helper = new SQLiteHelper(objCommand);
                        if (helper.IsTableExist(contactGroupTableName))
                        {
                            objConnection.Close();
                            return;
                        }
                        SQLiteTable objTable = new SQLiteTable(contactGroupTableName);
                        // id is declared as the primary key here, so inserting two groups with the
                        // same id fails.
                        objTable.Columns.Add(new SQLiteColumn() { ColumnName = "id", PrimaryKey = true });
                        objTable.Columns.Add(new SQLiteColumn("callable"));
                        objTable.Columns.Add(new SQLiteColumn("confNumber"));
                        objTable.Columns.Add(new SQLiteColumn("name"));
                        objTable.Columns.Add(new SQLiteColumn("visible"));
                        helper.CreateTable(objTable);
                        objConnection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create contactGroupTableName table failure: ex" + e);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Same create-if-missing pattern as the group table, including the ReCreateContactDB call
        /// on failure.
        /// </summary>
        private void createContactDepartmentTable()
        {
            log.Info("---DB--- createContactDepartmentTable");
            try
            {
                using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand objCommand = new SQLiteCommand())
                    {
                        objConnection.Open();
                        objCommand.Connection = objConnection;
                        SQLiteHelper helper = new SQLiteHelper(objCommand);
                        if (helper.IsTableExist(contactDepartmentTableName))
                        {
                            objConnection.Close();
                            return;
                        }
                        SQLiteTable objTable = new SQLiteTable(contactDepartmentTableName);
                        objTable.Columns.Add(new SQLiteColumn() { ColumnName = "id", PrimaryKey = true });
                        objTable.Columns.Add(new SQLiteColumn("level"));
                        objTable.Columns.Add(new SQLiteColumn("name"));
                        objTable.Columns.Add(new SQLiteColumn("pid"));
                        // order is an SQL keyword, so the name is bracketed to be usable as a
                        // column. It is the only column given an explicit Integer type.
                        objTable.Columns.Add(new SQLiteColumn("[order]", ColType.Integer));
                        helper.CreateTable(objTable);
                        objConnection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create createContactDepartmentTable table failure: ex" + e);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Same create-if-missing pattern. Unlike the other contact tables, id is not a primary key
        /// here, so repeated inserts of the same member add duplicate rows instead of failing.
        /// </summary>
        private void createContactMemberTable()
        {
            log.Info("---DB--- createContactMemberTable");
            try
            {
                using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand objCommand = new SQLiteCommand())
                    {
                        objConnection.Open();
                        objCommand.Connection = objConnection;
                        SQLiteHelper helper = new SQLiteHelper(objCommand);
                        if (helper.IsTableExist(contactMemberTableName))
                        {
                            objConnection.Close();
                            return;
                        }
                        SQLiteTable objTable = new SQLiteTable(contactMemberTableName);
                        objTable.Columns.Add(new SQLiteColumn() { ColumnName = "id", PrimaryKey = false });
                        objTable.Columns.Add(new SQLiteColumn("avatar"));
                        objTable.Columns.Add(new SQLiteColumn("cCode"));
                        objTable.Columns.Add(new SQLiteColumn("callUri"));
                        objTable.Columns.Add(new SQLiteColumn("clientType"));
                        objTable.Columns.Add(new SQLiteColumn("departmentId"));
                        objTable.Columns.Add(new SQLiteColumn("email"));
                        objTable.Columns.Add(new SQLiteColumn("name"));
                        objTable.Columns.Add(new SQLiteColumn("namePinyin"));
                        objTable.Columns.Add(new SQLiteColumn("[order]", ColType.Integer));
                        objTable.Columns.Add(new SQLiteColumn("phone"));
                        objTable.Columns.Add(new SQLiteColumn("type"));
                        objTable.Columns.Add(new SQLiteColumn("hide"));
                        objTable.Columns.Add(new SQLiteColumn("callNum"));
                        objTable.Columns.Add(new SQLiteColumn("groupId"));
                        objTable.Columns.Add(new SQLiteColumn("confNumber"));
                        objTable.Columns.Add(new SQLiteColumn("number"));
                        objTable.Columns.Add(new SQLiteColumn("position"));
                        helper.CreateTable(objTable);
                        objConnection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create createContactMemberTable table failure: ex" + e.Message);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Same create-if-missing pattern as the other contact tables, but public. Failure again
        /// ends in ReCreateContactDB.
        /// </summary>
        public void createContactRoomsTable()
        {
            log.Info("---DB--- createContactRoomsTable");
            try
            {
                using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand objCommand = new SQLiteCommand())
                    {
                        objConnection.Open();
                        objCommand.Connection = objConnection;
                        SQLiteHelper helper = new SQLiteHelper(objCommand);
                        if (helper.IsTableExist(contactRoomsTableName))
                        {
                            objConnection.Close();
                            return;
                        }
                        SQLiteTable objTable = new SQLiteTable(contactRoomsTableName);
                        objTable.Columns.Add(new SQLiteColumn() { ColumnName = "id", PrimaryKey = true });
                        objTable.Columns.Add(new SQLiteColumn("meetingNumber"));
                        objTable.Columns.Add(new SQLiteColumn("displayName"));
                        objTable.Columns.Add(new SQLiteColumn("deptId"));
                        objTable.Columns.Add(new SQLiteColumn("nameCode"));
                        objTable.Columns.Add(new SQLiteColumn("deptName"));
                        objTable.Columns.Add(new SQLiteColumn("contacts"));
                        helper.CreateTable(objTable);
                        objConnection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create createContactRoomsTable table failure: ex" + e.Message);
                ReCreateContactDB();
            }
        }

        /// <summary>
        /// Deletes all rows from the named table over the Access OleDb connection, not SQLite. Only
        /// a negative row count is logged, so clearing an already empty table is not reported as a
        /// failure, unlike the other delete methods here.
        /// </summary>
        private void clearTable(string tableName)
        {
            try
            {
                string strSQL = " delete * from " + tableName;
                OleDbConnection conn = GetOleDbConnection();
                OleDbCommand objCommand = new OleDbCommand(strSQL, conn);
                int iRet = objCommand.ExecuteNonQuery();
                if (iRet < 0)
                {
                    log.Error("clear " + tableName + " failure");
                }
            }
            catch (Exception e)
            {
                log.Error("clear " + tableName + " failure", e);
            }
        }

        /// <summary>
        /// Inserts every member inside one SQLite transaction, so either all rows are committed or
        /// none are. It runs on the caller's thread, not through mHandler. A null or empty list is
        /// only logged. Rows are appended without clearing the table first.
        /// </summary>
        public void UpdateContactMembers(List<ContactMemberTable> infos)
        {
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactMembers infos is null");
            }
            else
            {
                try
                {
                    using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                    {
                        using (SQLiteCommand objCommand = new SQLiteCommand())
                        {
                            objCommand.Connection = objConnection;
                            objConnection.Open();
                            SQLiteHelper helper = new SQLiteHelper(objCommand);
                            SQLiteTransaction transaction = objConnection.BeginTransaction();
                            try
                            {
                                infos.ForEach((ContactMemberTable vo) =>
                                {
                                    Dictionary<string, Object> map = ToMap(vo);
                                    helper.Insert(contactMemberTableName, map);
                                });
                                // Commit sits inside the try, so a failed commit is also rolled
                                // back and rethrown.
                                transaction.Commit();
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                                objConnection.Close();
                                // The rethrown exception reaches the outer catch only if it is a
                                // SQLiteException. Anything else, such as a reflection error from
                                // ToMap, propagates to the caller.
                                throw;
                            }
                            objConnection.Close();
                        }
                    }
                }
                catch (SQLiteException e)
                {
                    log.Error("---DB--- UpdateContactMembers failure:  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Same all-or-nothing batch insert as UpdateContactMembers, but every exception type is
        /// caught and logged here, so nothing propagates to the caller.
        /// </summary>
        public void UpdateContactDepartments(List<DepartmentTable> infos)
        {
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactDepartments infos is null");
            }
            else
            {
                try
                {
                    using (SQLiteConnection objConnection = new SQLiteConnection(mSQLiteConnString))
                    {
                        using (SQLiteCommand objCommand = new SQLiteCommand())
                        {
                            objCommand.Connection = objConnection;
                            objConnection.Open();
                            SQLiteHelper helper = new SQLiteHelper(objCommand);
                            SQLiteTransaction transaction = objConnection.BeginTransaction();
                            try
                            {
                                infos.ForEach((DepartmentTable vo) =>
                                {
                                    Dictionary<string, Object> map = ToMap(vo);
                                    helper.Insert(contactDepartmentTableName, map);
                                });
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                                objConnection.Close();
                                throw;
                            }
                            // Commit is outside the inner try, so a commit failure skips the
                            // rollback and goes straight to the outer catch.
                            transaction.Commit();
                            objConnection.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("---DB--- UpdateContactDepartments failure:  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns one user item per member row whose hide column is non-empty after trimming. Rows
        /// with a NULL hide are excluded too, because trim(NULL) != '' evaluates to NULL, not true.
        /// The list is empty when nothing matches.
        /// </summary>
        public List<ContactItemVo> GetContactAllHidedEndpoints()
        {
            List<ContactItemVo> sourceList = new List<ContactItemVo>();
            string strSQL = "   SELECT* FROM " + contactMemberTableName + " A  where  trim(A.hide) !=''";
            excuteSqlCommonAction(strSQL, (DataTable dt) =>
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Each cast throws if its cell is NULL. The "CallUri" and "ConfNumber" lookups
                    // still resolve, because DataRow falls back to a case-insensitive column-name
                    // match. DeptName comes from the mDepName field for every row, not from the
                    // row's departmentId.
                    sourceList.Add(new ContactItemVo()
                    {
                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                        Name = (string)row["name"],
                        Phone = (string)row["phone"],
                        ClientType = (string)row["clientType"],
                        CallUri = (string)row["CallUri"],
                        Avatar = (string)row["avatar"],
                        Hide = (string)row["hide"],
                        CallNum = (string)row["callNum"],
                        ConfNumber = (string)row["ConfNumber"],
                        Email = (string)row["email"],
                        DeptName = mDepName,
                        Number = (string)row["number"],
                        Position = (string)row["position"],
                        Uid = (string)row["id"]
                    });
                }
            });
            return sourceList;
        }
        #endregion
	}
}
