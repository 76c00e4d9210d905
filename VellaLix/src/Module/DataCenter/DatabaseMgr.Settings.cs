/*
 * Stores and reads settings data in a local Access database through OleDb. It covers enterprise
 * contact rows, a per-user contact version, per-user audio and video device choices, a schema
 * version number, the server address and the room config table. Each public method hands a private
 * _Priv worker to mHandler. Methods that return a value use sendAction and read the captured
 * result afterwards. updateDBVersion and updateServerAddress use postAction and do not wait, and
 * updateNemoRoomConfig waits only when waitDone is set. Tables are created with ADOX over a
 * separate ADODB connection, while reads and writes run on the shared GetOleDbConnection(). Most
 * workers catch and log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using ADODB;
using ADOX;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using log4net;

namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Deletes each listed id from the contacts table with its own parameterized command. If
        /// one delete throws, the outer catch ends the loop, so ids after the failing one are not
        /// processed.
        /// </summary>
        private void deleteEntConInfo_Priv(List<string> Ids)
        {
            try
            {
                string tableName = contactsDataTableName;
                // A fresh command is built for each id, so a list of N ids runs N separate DELETE
                // statements. An empty list does nothing.
                foreach (var id in Ids)
                {
                    string strCom = "delete from " + tableName + " where id=@id";
                    using (OleDbCommand commandInsert = new OleDbCommand(strCom, GetOleDbConnection()))
                    {
                        // A null id is bound as DBNull. In SQL, "id = NULL" never matches, so a
                        // null id deletes nothing and is logged as a failure.
                        commandInsert.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);
                        int nRowCount = commandInsert.ExecuteNonQuery();
                        // A zero row count means no row had that id. This is only logged, and the
                        // loop moves on to the next id.
                        if (nRowCount <=0)
                        {
                            log.Error("delete enterprise contact (" + id + ") failure");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("delete enterprise contact exception: " + e);
            }
        }

        /// <summary>
        /// Wraps the single id in a one-element list so it can reuse the batch worker. The delete
        /// is queued with sendAction on mHandler.
        /// </summary>
        public void deleteEntConInfo(string Id)
        {
            var Ids = new List<string>();
            Ids.Add(Id);
            // The list is built before the lambda, so the queued action captures a list that
            // already holds the id.
            mHandler.sendAction(() =>
            {
                deleteEntConInfo_Priv(Ids);
            });
        }

        /// <summary>
        /// Queues a delete of every row in the contacts table through sendAction.
        /// </summary>
        public void clearAllEntConInfo()
        {
            mHandler.sendAction(() =>
            {
                clearAllEntConInfo_priv();
            });
        }
        
        /// <summary>
        /// Runs an unconditional DELETE on the contacts table and logs how many rows it removed. An
        /// empty table gives a count of 0, which is logged as info, not as an error.
        /// </summary>
        private void clearAllEntConInfo_priv()
        {
            try
            {
                // "delete * from" is Access SQL syntax. The asterisk is accepted there, and the
                // statement has no WHERE clause, so it removes every row.
                string strCom = "delete * from " + contactsDataTableName + ";";

                using (OleDbCommand commandInsert = new OleDbCommand(strCom, GetOleDbConnection()))
                {
                    int count = commandInsert.ExecuteNonQuery();
                    log.Info(string.Format("delete from enterpriseDataV1 records count:{0}", count));
                }
            }
            catch (Exception e)
            {
                log.Error("clear user enterpriseDataV1 exception: " + e);
            }
        }

        /// <summary>
        /// Queues a delete of every row in the contact version table through sendAction.
        /// </summary>
        public void clearAllEntConVer()
        {
            mHandler.sendAction(() =>
            {
                clearAllEntConVer_priv();
            });
        }

        /// <summary>
        /// Works like clearAllEntConInfo_priv, but targets the contact version table. It removes
        /// all rows and logs the count.
        /// </summary>
        private void clearAllEntConVer_priv()
        {
            try
            {
                string strCom = "delete * from " + contactsVersionTableName + ";";

                using (OleDbCommand commandInsert = new OleDbCommand(strCom, GetOleDbConnection()))
                {
                    int count = commandInsert.ExecuteNonQuery();
                    log.Info(string.Format("delete from enterpriseVersionV1 records count:{0}", count));
                }
            }
            catch (Exception e)
            {
                log.Error("clear user enterpriseVersionV1 exception: " + e);
            }
        }

        /// <summary>
        /// Makes sure the database file and the contact version table both exist. The table has a
        /// userID primary key (wide text, size 50), an id text column and an integer vs column. If
        /// the file or the table already exists, that step is skipped, so the method can be called
        /// more than once.
        /// </summary>
        private void createContactsVersionTable()
        {
            try
            {
                ADOX.Catalog objADOXcatlog;
                objADOXcatlog = new ADOX.Catalog();
                // The Access file is created only when mDBFile is missing on disk. A failed create
                // is logged, and the method still goes on to the table check.
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objADOXcatlog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }
                // The table is built only when IsTableExisting reports it absent. This keeps an
                // existing table and its rows untouched.
                if (!IsTableExisting(contactsVersionTableName))
                {
                    //connection is active so open a second connection
                    ADODB.Connection Conn = new ADODB.Connection();
                    Conn.Open(connectionString, null, null, -1);
                    objADOXcatlog.ActiveConnection = Conn;
                    //Create a table , id is seted "primary key",is not null 
                    ADOX.Table objTableNew = new ADOX.Table();
                    objTableNew.Name = contactsVersionTableName;
                    ADOX.Column colNew = new ADOX.Column();
                    colNew.Name = "userID";
                    colNew.Type = ADOX.DataTypeEnum.adVarWChar;
                    colNew.DefinedSize = 50;
                    objTableNew.Columns.Append(colNew, colNew.Type, colNew.DefinedSize);
                    // The key is appended after userID is added to the table's columns, so it
                    // refers to a column the table already has.
                    objTableNew.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, colNew, null, null);
                    objTableNew.Columns.Append("id", ADOX.DataTypeEnum.adVarWChar, 0);
                    objTableNew.Columns.Append("vs", ADOX.DataTypeEnum.adInteger, 0);
                    objADOXcatlog.Tables.Append(objTableNew);
                    Conn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("createContactsVersionTable exception: " + e);
            }
        }


        /// <summary>
        /// Queues an insert-or-update of one user's contact version through sendAction.
        /// </summary>
        public void updateContactsVersion(EnterpriseContactVersion info)
        {
            mHandler.sendAction(() =>
            {
                updateContactsVersion_Priv(info);
            });
        }

        /// <summary>
        /// Upserts one row keyed by info.userID. The method checks whether the key exists, then
        /// builds either an UPDATE or an INSERT. It adds parameters in the order their markers
        /// appear in that statement, because OleDb binds parameters by position, not by name.
        /// </summary>
        private void updateContactsVersion_Priv(EnterpriseContactVersion info)
        {
            OleDbCommand commandInsert = null;
            try
            {
                string tableName = contactsVersionTableName;

                string strCmd = "";
                string key = info.userID;
                // This lookup decides the statement. A user with an existing row gets an UPDATE,
                // and a new user gets an INSERT.
                bool exists = IsEntryExisting(tableName, "userID", key);
                if (exists)
                {
                    strCmd = "update " + tableName + " set [id]=@id,[vs]=@vs where userID=@key";
                }
                else
                {
                    strCmd = "insert into " + tableName + " ([userID],[id],[vs]) values (@key,@id,@vs)";
                }
                commandInsert = new OleDbCommand(strCmd, GetOleDbConnection());
                // For INSERT the markers appear in the order @key, @id, @vs, so the key must be
                // bound first.
                if (!exists)
                {
                    commandInsert.Parameters.AddWithValue("@key", key);
                }
                // Only this parameter's position counts. OleDb does not match the name
                // @enterpriseId to the @id marker in the SQL text, so this value fills the second
                // marker in either statement.
                commandInsert.Parameters.AddWithValue("@enterpriseId", info.enterpriseId);
                commandInsert.Parameters.AddWithValue("@vs", info.vs);
                // For UPDATE, @key appears last, in the WHERE clause, so it is bound after @id and
                // @vs. Binding it earlier would shift every value into the wrong column.
                if (exists)
                {
                    commandInsert.Parameters.AddWithValue("@key", key);
                }

                // A row count of 0 or less is logged as a failure. No exception is raised to the
                // caller.
                int nRowCount = commandInsert.ExecuteNonQuery();
                if (nRowCount <= 0)
                {
                    log.Error("add/update app settings (" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update contacts version exception: " + e);
            }
        }

        /// <summary>
        /// Runs the lookup through sendAction and returns the value the action assigned to info.
        /// The result is only correct if sendAction runs the action before it returns.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userID)
        {
            EnterpriseContactVersion info = null;
            mHandler.sendAction(() =>
            {
                info = getContactsVersion_Priv(userID);
            });

            return info;
        }

        /// <summary>
        /// Reads the version row for userID into a new EnterpriseContactVersion. If no row matches,
        /// the caller gets that default object rather than null. The adapter is disposed on both
        /// the success path and the error path.
        /// </summary>
        private EnterpriseContactVersion getContactsVersion_Priv(string userID)
        {
            // The object is created up front, so a missing row or a failed query still returns a
            // non-null result.
            EnterpriseContactVersion info = new EnterpriseContactVersion();
            OleDbDataAdapter myOleDbDataAdapter = null;
            try
            {
                string tableName = contactsVersionTableName;
                string strQuery = "select * from " + tableName + " where userID=@userID";
                myOleDbDataAdapter = new OleDbDataAdapter(strQuery, GetOleDbConnection());
                // A null userID is bound as DBNull, which matches no row, so the default object is
                // returned.
                myOleDbDataAdapter.SelectCommand.Parameters.AddWithValue("@userID", (object)userID ?? DBNull.Value);

                DataSet myDataSet = new DataSet();
                // The second argument only names the DataTable inside this local DataSet. The same
                // name is used to read the rows back on the next line.
                myOleDbDataAdapter.Fill(myDataSet, appSettingsTableName);
                // userID is the primary key, so at most one row comes back. If there is no row,
                // the loop body never runs.
                foreach (DataRow row in myDataSet.Tables[appSettingsTableName].Rows)
                {
                    try
                    {
                        info.userID = (string)row["userID"]; ;
                        info.enterpriseId = (string)row["id"];
                        // Each cast throws if its column holds DBNull. The inner catch logs that,
                        // and fields assigned before the failing cast keep their values.
                        info.vs = (int)row["vs"];
                    }
                    catch (Exception e)
                    {
                        log.Error("get contacts version error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }

            // Disposal sits outside the try, so it runs whether or not the query threw. The null
            // check covers a failure that happened before the adapter was created.
            if (myOleDbDataAdapter != null)
            {
                myOleDbDataAdapter.Dispose();
            }

            return info;
        }

        /// <summary>
        /// Creates the database file if needed, then the app settings table. The table has an ID
        /// primary key (wide text, size 50) and text columns displayName, audioInID, audioOutID and
        /// videoInID. Each step is skipped when its target already exists.
        /// </summary>
        private void createAppSettingsTable()
        {
            try
            {
                ADOX.Catalog objADOXcatlog;
                objADOXcatlog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        objADOXcatlog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }
                // The table is created only when it is absent, so existing settings are never
                // dropped here.
                if (!IsTableExisting(appSettingsTableName))
                {
                    //connection is active so open a second connection
                    ADODB.Connection Conn = new ADODB.Connection();
                    Conn.Open(connectionString, null, null, -1);
                    objADOXcatlog.ActiveConnection = Conn;
                    //Create a table , id is seted "primary key",is not null 
                    ADOX.Table objTableNew = new ADOX.Table();
                    objTableNew.Name = appSettingsTableName;
                    ADOX.Column colNew = new ADOX.Column();
                    colNew.Name = "ID";
                    colNew.Type = ADOX.DataTypeEnum.adVarWChar;
                    colNew.DefinedSize = 50;
                    objTableNew.Columns.Append(colNew, colNew.Type, colNew.DefinedSize);
                    objTableNew.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, colNew, null, null);
                    objTableNew.Columns.Append("displayName", ADOX.DataTypeEnum.adVarWChar, 0);
                    objTableNew.Columns.Append("audioInID", ADOX.DataTypeEnum.adVarWChar, 0);
                    objTableNew.Columns.Append("audioOutID", ADOX.DataTypeEnum.adVarWChar, 0);
                    objTableNew.Columns.Append("videoInID", ADOX.DataTypeEnum.adVarWChar, 0);
                    objADOXcatlog.Tables.Append(objTableNew);
                    Conn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("createAppSettingsTable exception: " + e);
            }
        }

        /// <summary>
        /// Queues an insert-or-update of one user's device settings through sendAction.
        /// </summary>
        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo)
        {
            mHandler.sendAction(() =>{
                updateAppSettingsInfo_Priv(appSettingInfo);
            });
        }

        /// <summary>
        /// Upserts the settings row keyed by userId. It uses the same exists check and positional
        /// binding as updateContactsVersion_Priv, with four value columns in place of two.
        /// </summary>
        private void updateAppSettingsInfo_Priv(DBAppSettingsInfo appSettingInfo)
        {
            OleDbCommand commandInsert = null;
            try
            {
                string tableName = appSettingsTableName;
                
                string strCmd = "";
                string key = appSettingInfo.userId;
                // If a row with this ID exists, an UPDATE is built. Otherwise an INSERT adds the
                // row.
                bool exists = IsEntryExisting(tableName, "ID", appSettingInfo.userId);
                if (exists)
                {    
                    strCmd = "update " + tableName + " set [displayName]=@displayName"
                        + ",[audioInID]=@audioInID"
                        + ",[audioOutID]=@audioOutID"
                        + ",[videoInID]=@videoInID"
                        + " where ID=@key";
                }
                else
                {
                    strCmd = "insert into " + tableName + " ([ID],[displayName], [audioInID], [audioOutID], [videoInID]) values (@key,@displayName,@audioInID,@audioOutID,@videoInID)";
                }
                commandInsert = new OleDbCommand(strCmd, GetOleDbConnection());
                // For INSERT the markers run in the order key, displayName, audioInID, audioOutID,
                // videoInID, so the key is bound first.
                if (!exists)
                {
                    commandInsert.Parameters.AddWithValue("@key", key);
                }
                commandInsert.Parameters.AddWithValue("@displayName", appSettingInfo.displayName);
                commandInsert.Parameters.AddWithValue("@audioInID", appSettingInfo.audioInID);
                commandInsert.Parameters.AddWithValue("@audioOutID", appSettingInfo.audioOutID);
                commandInsert.Parameters.AddWithValue("@videoInID", appSettingInfo.videoInID);
                // For UPDATE the key is the last marker, in the WHERE clause, so it is bound after
                // the four value parameters.
                if (exists)
                {
                    commandInsert.Parameters.AddWithValue("@key", key);
                }

                int nRowCount = commandInsert.ExecuteNonQuery();
                if (nRowCount <= 0)
                {
                    log.Error("add/update app settings (" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update user exception: " + e);
            }
        }

        /// <summary>
        /// Runs the lookup through sendAction and returns the object the action assigned. The value
        /// is read only after sendAction has run the action.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            DBAppSettingsInfo appSettingInfo = null;

            mHandler.sendAction(() =>{
                appSettingInfo = getAppSettingsInfo_Priv(userID);
            });

            return appSettingInfo;
        }

        /// <summary>
        /// Reads the settings row whose ID equals userID. When nothing matches, a new
        /// DBAppSettingsInfo with default fields is returned, never null.
        /// </summary>
        private DBAppSettingsInfo getAppSettingsInfo_Priv(string userID)
        {
            OleDbDataAdapter myOleDbDataAdapter = null;
            DBAppSettingsInfo appSettingInfo = new DBAppSettingsInfo();
            try
            {
                string tableName = appSettingsTableName;
                string strQuery = "select * from " + tableName + " where ID=@userID";
                myOleDbDataAdapter = new OleDbDataAdapter(strQuery, GetOleDbConnection());
                myOleDbDataAdapter.SelectCommand.Parameters.AddWithValue("@userID", (object)userID ?? DBNull.Value);
                
                DataSet myDataSet = new DataSet();
                myOleDbDataAdapter.Fill(myDataSet, appSettingsTableName);
                // ID is the primary key, so the loop runs at most once.
                foreach (DataRow row in myDataSet.Tables[appSettingsTableName].Rows)
                {
                    // If any column is DBNull, the string cast throws and the error is logged.
                    // Fields assigned before that column keep their values, and the rest stay at
                    // their defaults.
                    try
                    {
                        appSettingInfo.userId = (string)row["ID"];;
                        string displayName = appSettingInfo.displayName = (string)row["displayName"];
                        appSettingInfo.displayName = displayName;
                        appSettingInfo.audioInID = (string)row["audioInID"]; ;
                        appSettingInfo.audioOutID = (string)row["audioOutID"];
                        appSettingInfo.videoInID = (string)row["videoInID"]; ;
                    }
                    catch (Exception e)
                    {
                        log.Error("get app settings error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }

            if(myOleDbDataAdapter != null)
            {
                myOleDbDataAdapter.Dispose();
            }

            return appSettingInfo;
        }

        /// <summary>
        /// Queues the version write with postAction, so the caller does not wait for it.
        /// </summary>
        public void updateDBVersion(int ver)
        {
            mHandler.postAction(()=>{
                updateDBVersion_priv(ver);
            });
        }

        /// <summary>
        /// Writes the schema version number. A value of 0 INSERTs a new row. Any other value
        /// UPDATEs the version column of every row, since the UPDATE has no WHERE clause.
        /// </summary>
        private void updateDBVersion_priv(int ver)
        {
            try
            {
                string strsql = "";
                OleDbParameter[] parameters = { new OleDbParameter("@Version", ver) };
                // 0 is treated as the first write, when the version table has no row yet.
                if (ver == 0)
                {
                    strsql = "insert into " + versionTableName + " ([version]) values (@Version);";
                }
                else
                {
                    // Without a WHERE clause, every row in the version table receives the new
                    // value.
                    strsql = "update " + versionTableName + " set [version]=@Version;";
                }
                OleDbCommand myOleDbCommand = new OleDbCommand(strsql, GetOleDbConnection());
                myOleDbCommand.Parameters.AddRange(parameters);
                int nRowCount = myOleDbCommand.ExecuteNonQuery();
                if (nRowCount <= 0)
                {
                    log.Error("update DB version failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update DB version failure: " + e);
            }
        }

        /// <summary>
        /// Returns the schema version read through sendAction. It returns 0 when the read fails.
        /// </summary>
        public int getDBVersion()
        {
            int ver = 0;
            mHandler.sendAction(() =>
            {
                ver = getDBVersion_Priv();
            });

            return ver;
        }
        /// <summary>
        /// Reads the first column of the first row of the version table as an int. Any failure
        /// leaves the result at 0.
        /// </summary>
        private int getDBVersion_Priv()
        {
            OleDbCommand myOleDbCommand = null;
            int nRetVal = 0;
            try
            {
                string strQuery = "select * from " + versionTableName;
                myOleDbCommand = new OleDbCommand(strQuery, GetOleDbConnection());
                // ExecuteScalar returns null when the table has no rows. Unboxing null to int
                // throws, the catch logs it, and the method returns 0.
                nRetVal = (int)myOleDbCommand.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return nRetVal;
        }

        /// <summary>
        /// Queues the server address write with postAction, so the caller does not wait for it.
        /// </summary>
        public void updateServerAddress(DBAddressInfo address, bool isDefault)
        {
            mHandler.postAction(() =>
            {
                updateServerAddress_priv(address, isDefault);
            });
        }

        /// <summary>
        /// Stores the address as a JSON string in the address column. It creates the table first if
        /// it is absent. It inserts when the table has no usable value, and otherwise follows
        /// isDefault.
        /// </summary>
        private void updateServerAddress_priv(DBAddressInfo address, bool isDefault)
        {
            try
            {
                log.Debug("updateServerAddress_priv:"+JsonUtil.toJson(address));

                // createServerAddressTable runs only when the table is missing. This lets the
                // later SELECT and write succeed on a new database.
                if (!IsTableExisting(serverAddressTableName))
                {
                    createServerAddressTable();
                }
                string strsql = 
                    "select * from [" + serverAddressTableName + "];";

                OleDbCommand myOleDbCommand = new OleDbCommand(strsql, GetOleDbConnection());
                // ExecuteScalar returns the first column of the first row, or null when the table
                // is empty.
                string jsonString = (string)myOleDbCommand.ExecuteScalar(); 
                // This comparison is 0 only when IsNullOrEmpty returned true. So with an empty
                // table or a blank first value, isDefault is forced to true and the address is
                // INSERTed.
                if (0 == string.IsNullOrEmpty(jsonString).CompareTo(true) )
                {
                    isDefault = true;
                }

                string strAddress = JsonUtil.toJson(address);
                OleDbParameter[] paras ={
                                            new OleDbParameter("@JsonInfo", strAddress)
                                 };
                // When isDefault is true, a row is inserted. When it is false, the existing row is
                // updated in place.
                if (isDefault)
                {
                    strsql = "insert into [" + serverAddressTableName + "] ([address]) values (@JsonInfo);";
                }
                else
                {
                    // This UPDATE has no WHERE clause, so it rewrites the address column of every
                    // row in the table.
                    strsql = "update [" + serverAddressTableName + "] set [address]=@JsonInfo;";
                }
                myOleDbCommand = new OleDbCommand(strsql, GetOleDbConnection());
                myOleDbCommand.Parameters.Add(paras[0]);
                int nRowCount = myOleDbCommand.ExecuteNonQuery();
                if (nRowCount <= 0)
                {
                    log.Error("update ServerAddress info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update ServerAddress failure: " + e);
            }
        }

        /// <summary>
        /// Runs the read through sendAction and returns the result carried back in a ResultWrapper.
        /// The result is null if the read failed.
        /// </summary>
        public DBAddressInfo getServerAddress()
        {
            var address = new ResultWrapper<DBAddressInfo>();
            
            mHandler.sendAction(() =>
            {
                address.result = getServerAddress_priv();
            });
            
            return address.result;
        }

        /// <summary>
        /// Reports whether the table sTblName has a column named sFldName. It does this by querying
        /// the OleDb Columns schema. Any exception is logged and reported as false.
        /// </summary>
        public bool CheckField(string sTblName, string sFldName)
        {
            try
            {
                // For the Columns schema, the restriction order is catalog, schema, table name,
                // column name. The nulls leave catalog and schema unrestricted.
                object[] CheckK = new object[] { null, null, sTblName, sFldName };
                var Fields = GetOleDbConnection().GetOleDbSchemaTable(OleDbSchemaGuid.Columns, CheckK);
                return Fields.Rows.Count > 0 ? true : false;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when a colon appears at or after the first "//", or anywhere when there is
        /// no "//". Null or empty input returns false.
        /// </summary>
        public bool CheckServerAddressExistPort(string serveraddress)
        {
            if (string.IsNullOrEmpty(serveraddress))
            {
                return false;
            }

            int fromPos = serveraddress.IndexOf("//");
            if (serveraddress.IndexOf(':', fromPos<0? 0 : fromPos) == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads only the address column of the first row as a string. It returns an empty string
        /// if the query throws. On an empty table, ExecuteScalar gives null and the cast passes
        /// that null through.
        /// </summary>
        private string getAddressOnly()
        {
            string address = string.Empty;
            try
            {
                string strQuery = "select [address] from " + serverAddressTableName;
                using (OleDbCommand myOleDbCommand = new OleDbCommand(strQuery, GetOleDbConnection()))
                {
                    address = (string)myOleDbCommand.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return address;
        }
        /// <summary>
        /// Loads the stored server address. If the address column parses as JSON, that object is
        /// returned. Otherwise a DBAddressInfo is built from the raw address and the httpPort and
        /// httpsPort columns. The table is then dropped, recreated and rewritten with the JSON
        /// form, so the next read takes the JSON path.
        /// </summary>
        private DBAddressInfo getServerAddress_priv()
        {
            DBAddressInfo address = null;
            string jsonAddr = string.Empty;
            bool isJson = false;
            OleDbDataAdapter myOleDbDataAdapter = null;
            try
            {
                string strQuery = "select * from " + serverAddressTableName;//return the first record(the only one)
                myOleDbDataAdapter = new OleDbDataAdapter(strQuery, GetOleDbConnection());

                DataSet myDataSet = new DataSet();
                myOleDbDataAdapter.Fill(myDataSet, serverAddressTableName);

                // An empty table makes Rows[0] throw. The catch logs it, and null is returned.
                DataRow row = myDataSet.Tables[serverAddressTableName].Rows[0];
                DBAddressInfo candidateAddress = null;
                string queryString = row["address"].ToString();
                log.Debug("queryString is:" + queryString);
                // This is 0 only when IsNullOrEmpty returned false, so JSON parsing is tried only
                // for a non-empty value.
                if (0 == string.IsNullOrEmpty(queryString).CompareTo(false))
                {
                    candidateAddress = (DBAddressInfo)JsonUtil.toObject(queryString, typeof(DBAddressInfo));
                }

                // A null candidate means the stored value was blank or did not parse to a
                // DBAddressInfo, so the older column layout is read instead.
                if (null == candidateAddress)
                {
                    address = new DBAddressInfo();
                    //deal with the address
                    string rawAddress = getAddressOnly();
                    int protocolPos = rawAddress.IndexOf("//");
                    if (CheckServerAddressExistPort(rawAddress))
                    {
                        UriBuilder uriBdr = new UriBuilder(rawAddress);
                        address.mServerAddress = uriBdr.Host;
                        address.mHttpsPort = uriBdr.Port;
                    }
                    else
                    {
                        address.mServerAddress = rawAddress;
                        address.mServerAddress = row["address"].ToString();
                    }
                    int httpPort, httpsPort;
                    // The httpPort column is used only when its text parses as an int. Otherwise
                    // the field keeps its default.
                    if (Int32.TryParse(row["httpPort"].ToString(), out httpPort))
                    {
                        address.mHttpPort = httpPort;
                    }
                    // A parsed httpsPort column replaces any port taken from the address. A
                    // mismatch between the two is logged first, and the column value wins.
                    if (Int32.TryParse(row["httpsPort"].ToString(), out httpsPort))
                    {
                        if (0 != address.mHttpsPort.CompareTo(httpsPort))
                        {
                            log.Error(string.Format("httpsPort is different:HttpsPort from address:{0},from row[httpsPort]: {1}", address.mHttpsPort, httpsPort));
                        }
                        address.mHttpsPort = httpsPort;
                    }
                    // isJson is false here, which sends the record to the rewrite below.
                    isJson = false;//need to update db
                    address.hadReplaceDomain = false;
                    address.mDisplayAddress = address.mServerAddress;
                }
                else
                {
                    isJson = true;
                    address = candidateAddress;
                }
                // The table is rebuilt so it has the layout createServerAddressTable defines, and
                // then the converted address is written into it.
                if (!isJson)
                {
                    //remove table and create table again
                    delTableByTableName(serverAddressTableName);
                    createServerAddressTable();
                    // Passing false is safe here because the recreated table is empty.
                    // updateServerAddress_priv then sees no stored value and forces an INSERT.
                    updateServerAddress_priv(address, false);
                }
            }
            catch (Exception e)
            {
                log.Error("get serverAddress error:: " + e);
            }

            // Both the SelectCommand and the adapter are disposed outside the try, so this cleanup
            // also runs after an error.
            if (myOleDbDataAdapter != null)
            {
                if (myOleDbDataAdapter.SelectCommand != null)
                {
                    myOleDbDataAdapter.SelectCommand.Dispose();
                }
                myOleDbDataAdapter.Dispose();
            }

            log.Debug("getServerAddress_priv:" + JsonUtil.toJson(address));
            return address;
        }
        /// <summary>
        /// Drops the named table. A non-negative row count from ExecuteNonQuery counts as success.
        /// An exception is logged and returns false.
        /// </summary>
        private bool delTableByTableName(string tableName)
        {
            try
            {
                //Connect database{tableName} to remove table{tableName}    
                string strsql = "drop table " + tableName;
                OleDbCommand myOleDbCommand = new OleDbCommand(strsql, GetOleDbConnection());
                int nRowCount = myOleDbCommand.ExecuteNonQuery();
                // Only a negative count is treated as a failure, so a DDL statement that reports 0
                // still counts as success.
                if (nRowCount < 0)
                {
                    log.Error("fail to del table: " + tableName);
                }
                return nRowCount >= 0; ;
            }
            catch (Exception e)
            {
                log.Error("del table: " + tableName + ", exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Deletes every row from the room config table. When clearCallRecord is set, it then also
        /// clears call records through clearAllCallRecordInfo_priv. If the delete throws, the call
        /// records are left alone.
        /// </summary>
        private void clearNemoRoomConfig_priv(bool clearCallRecord)
        {
            try
            {
                string tableName = nemoRoomConfigTableName;
                string strsql = "delete * from " + tableName;
                OleDbCommand myOleDbCommand = new OleDbCommand(strsql, GetOleDbConnection());
                int nRetVal = myOleDbCommand.ExecuteNonQuery();
                if (nRetVal < 0)
                {
                    log.Error("clear GalvelioRoomConfig failure");
                }
                // This step runs only after the config delete has completed without throwing.
                if(clearCallRecord)
                {
                    clearAllCallRecordInfo_priv();
                }
            }
            catch (Exception e)
            {
                log.Error("clear GalvelioRoomConfig exception: " + e);
            }
        }
        /// <summary>
        /// Writes the room config through updateNemoRoomConfig_priv. With waitDone set, the call
        /// goes through sendAction, the path this class uses when it reads a result back. Otherwise
        /// it goes through postAction.
        /// </summary>
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            // Both branches pass true as the second argument to updateNemoRoomConfig_priv. Only
            // the queuing method differs.
            if(waitDone)
            {
                mHandler.sendAction(() =>
                {
                    updateNemoRoomConfig_priv(config, true);
                });    
            }
            else
            {
                mHandler.postAction(() =>{
                    updateNemoRoomConfig_priv(config, true);
                });
            }
        }
    }
}
