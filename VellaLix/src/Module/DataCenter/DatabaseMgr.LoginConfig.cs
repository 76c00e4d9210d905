/*
 * Contact-cache reads on SQLite, plus several small Access settings stores: QR scan-login config,
 * enterprise domain, entering tone, per-user first-experience flag and auto-login records. Each
 * contact read opens its own SQLite connection, maps rows into ContactItemVo and returns whatever
 * it mapped before any error. Each Access store pairs a public method, which hands work to
 * mHandler, with a private _priv/_Priv method that runs it on the shared OleDbConnection. Getters
 * assign their result to a captured local inside sendAction and return that local. Creators build
 * tables through COM objects made from fixed CLSIDs, and readers and writers call them again when
 * IsTableExisting or CheckField reports a table or column missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using ADOX;
using System.Data.OleDb;
using ADODB;
using VellaLix.Service;
using log4net;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        #region Contact

        public List<ContactItemVo> GetContactGroup()
        {
            // Reads every group row as a sub-group item with only Name and GroupId set.
            string sqlStr = "SELECT * FROM " + contactGroupTableName + " ";            
            List<ContactItemVo> listVos = new List<ContactItemVo>();
            try
            {
                // A new connection per call; the using blocks dispose the command and the
                // connection even when the read throws.
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        DataTable dt = helper.ExecuteReader(sqlStr);
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The casts throw on a non-string value such as DBNull. The catch logs
                            // the error, and the rows mapped before that row are still returned.
                            listVos.Add(new ContactItemVo()
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_SUB_GROUP,
                                Name = (string)dr["name"],
                                GroupId = (string)dr["id"]
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactGroup sql : " + sqlStr + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
            return listVos;
        }

        public List<ContactItemVo> GetContactRooms()
        {
            string sqlStr = "SELECT * FROM " + contactRoomsTableName + " ";
            List<ContactItemVo> listVos = new List<ContactItemVo>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        DataTable dt = helper.ExecuteReader(sqlStr);
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Room rows map meetingNumber to ConfNumber and displayName to Name; a
                            // failed cast ends the loop the same way as in GetContactGroup.
                            listVos.Add(new ContactItemVo()
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOM,
                                ConfNumber = (string)dr["meetingNumber"],
                                Name = (string)dr["displayName"],
                                DeptName = (string)dr["deptName"]
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactRooms sql : " + sqlStr + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
            return listVos;
        }

        public List<ContactItemVo> GetContactGroupMember(string groupId)
        {
            // Single quotes are doubled before the id is spliced into the literal, so a'b is sent
            // as 'a''b'; a null groupId queries for the empty string. order is bracketed because
            // it is an SQL keyword, and rows come back by ascending [order].
            string sqlStr = "SELECT * FROM " + contactMemberTableName + " where groupId ='" + (groupId ?? string.Empty).Replace("'", "''") + "' ORDER BY [order] ASC";
            List<ContactItemVo> listVos = new List<ContactItemVo>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        DataTable dt = helper.ExecuteReader(sqlStr);
                        foreach (DataRow dr in dt.Rows)
                        {
                            listVos.Add(new ContactItemVo()
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                Name = (string)dr["name"],
                                Phone = (string)dr["phone"],
                                ClientType = (string)dr["clientType"],
                                CallUri = (string)dr["CallUri"],
                                Avatar = (string)dr["avatar"],
                                Hide = (string)dr["hide"],
                                CallNum = (string)dr["callNum"],
                                ConfNumber = (string)dr["ConfNumber"],
                                Email = (string)dr["email"],
                                DeptName = mDepName,
                                Number = (string)dr["number"],
                                Position = (string)dr["position"],
                                Uid = (string)dr["id"]
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  GetContactGroupMember sql : " + sqlStr + "  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
            }
            
            return listVos;
        }

        public void ResetAllContactDB()
        {
            log.Info("---DB--- ResetAllContactDB");
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // Drops the four contact tables and vacuums to shrink the file, then
                        // recreates the tables below. If any step throws, the catch falls back to
                        // deleting and rebuilding contact.db, and the early return skips the
                        // second creation.
                        helper.DropTable(contactMemberTableName);
                        helper.DropTable(contactDepartmentTableName);
                        helper.DropTable(contactGroupTableName);
                        helper.DropTable(contactRoomsTableName);
                        helper.Execute("vacuum");
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ERROR  ResetAllContactDB  msg : " + ex.Message + " stacktrace : " + ex.StackTrace);
                ReCreateContactDB();
                return;
            }
            createContactMemberTable();
            createContactDepartmentTable();
            createContactGroupTable();
            createContactRoomsTable();
        }
        #endregion

        

       #region scanLogin

        private void createQRScanloginConfigTable()
        {
            try
            {
                // The COM objects are made from CLSIDs and cast to the ADOX and ADODB types,
                // rather than with new as createAccessTable does.
                Type typeCatalog = Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4"));
                Catalog cat = (Catalog)Activator.CreateInstance(typeCatalog);
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        // A failed file create is only logged; execution continues to the table
                        // check.
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(autoScanLoginTableName))
                {
                    Type typeCoon = Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4"));
                    Connection conn = (Connection)Activator.CreateInstance(typeCoon);
                    conn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = conn;
                    Type typeTable = Type.GetTypeFromCLSID(new Guid("00000609-0000-0010-8000-00AA006D2EA4"));
                    Table table = (Table)Activator.CreateInstance(typeTable);
                    table.Name = autoScanLoginTableName;

                    Type typeColumn = Type.GetTypeFromCLSID(new Guid("0000061B-0000-0010-8000-00AA006D2EA4"));
                    Column v_user = (Column)Activator.CreateInstance(typeColumn);
                    v_user.Name = "autoScanLogin";
                    v_user.Type = DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(v_user, v_user.Type, 0);
                    // The JSON column is also the primary key, so the table cannot hold two rows
                    // with identical JSON.
                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, v_user, null, null);
                    cat.Tables.Append(table);
                    conn.Close();

                    // The default config row is written only when the table has just been created,
                    // and isDefault true takes the insert path.
                    DBQRloginConfig info = new DBQRloginConfig();
                    updateQRScanloginConfig_Priv(info, true);
                }
            }
            catch (Exception ex)
            {
                log.Error("create autoRecall table failure: ex" + ex);
            } 
        }

        private void updateQRScanloginConfig_Priv(DBQRloginConfig info, bool isDefault)
        {
            try
            {
                // When the table is missing, the creator runs and then calls back into this method
                // to write the default row. That nested call finds the table present, so the
                // recursion stops after one level; the outer call then reads the default JSON,
                // sees a non-empty value and, with isDefault false, takes the update path.
                if (!IsTableExisting(autoScanLoginTableName))
                {
                    createQRScanloginConfigTable();
                }

                string infoJson = JsonUtil.toJson(info);
                log.Info("updateQRScanloginConfig_Priv:" + infoJson);
               
                // One parameter object serves whichever statement is chosen below.
                OleDbParameter orgParameter = new OleDbParameter("@JsonInfo", infoJson);

                string sql = "select * from " + autoScanLoginTableName + ";";
                OleDbCommand command = new OleDbCommand(sql, GetOleDbConnection());
                // ExecuteScalar returns the first column of the first row, or null when the table
                // is empty; the string cast passes null through.
                string autoScanLogin = (string)command.ExecuteScalar();
                if (string.IsNullOrEmpty(autoScanLogin))
                {
                    // An empty table forces an insert even when isDefault is false, so the first
                    // update on an empty table still writes a row.
                    isDefault = true;
                }
                if (isDefault)
                {
                    sql = "insert into " + autoScanLoginTableName + " ([autoScanLogin]) values (@JsonInfo);";
                }
                else
                {
                    // The update has no WHERE clause, so it overwrites the stored JSON in every
                    // row.
                    sql = "update " + autoScanLoginTableName + " set [autoScanLogin]=@JsonInfo;";
                }
                command = new OleDbCommand(sql, GetOleDbConnection());
                command.Parameters.AddRange(new OleDbParameter[] { 
                     orgParameter 
                });
                int ret = command.ExecuteNonQuery();
                // Zero affected rows is logged, not thrown.
                if (ret <= 0)
                {
                    log.Error("update scanLogin info failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update scanLogin info failure: " + ex);
            }
        }

        public string GetQRloginConfigr()
        {
            // The value assigned in the action is returned. An empty table makes ExecuteScalar
            // give null, so the result is null, while a failed query leaves it at string.Empty.
            string qrConfig = string.Empty;
            mHandler.sendAction(() =>
            {
                qrConfig = getQRloginConfig_Priv();
            });
            return qrConfig;
        }

        private string getQRloginConfig_Priv()
        {
            string result = string.Empty;
            try
            {
                string sql = "select * from " + autoScanLoginTableName;
                OleDbCommand command = new OleDbCommand(sql, GetOleDbConnection());
                result = (string)command.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Info(String.Format("getQRloginConfig_Priv error:{0}", e));
            }
            return result;
        }

        public void updateQRloginConfig(DBQRloginConfig info, bool isDefault = false)
        {
            // Uses sendAction, unlike the other setters in this class, which use postAction.
            mHandler.sendAction(() =>
            {
                updateQRScanloginConfig_Priv(info, isDefault);
            });
        }
        #endregion

        #region EnterpriseDomain

        public void CreateEnterpriseDomainDBTable()
        {
            // createTables calls this wrapper rather than the _priv method, so the creation goes
            // through mHandler.sendAction.
            mHandler.sendAction(() =>
            {
                CreateEnterpriseDomainDBTable_priv();
            });
        }
        private void CreateEnterpriseDomainDBTable_priv()
        {
            try
            {
                // Creates a two-column table: Domain (long text, also the primary key) and
                // RememberDomain (boolean).
                Type typeCatalog = Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4"));
                Catalog cat = (Catalog)Activator.CreateInstance(typeCatalog);
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(enterpriseDomainTableName))
                {
                    Type typeCoon = Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4"));
                    Connection conn = (Connection)Activator.CreateInstance(typeCoon);
                    conn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = conn;
                    Type typeTable = Type.GetTypeFromCLSID(new Guid("00000609-0000-0010-8000-00AA006D2EA4"));
                    Table table = (Table)Activator.CreateInstance(typeTable);
                    table.Name = enterpriseDomainTableName;
                    Type typeColumn = Type.GetTypeFromCLSID(new Guid("0000061B-0000-0010-8000-00AA006D2EA4"));
                    Column v_Domain = (Column)Activator.CreateInstance(typeColumn);
                    v_Domain.Name = "Domain";
                    v_Domain.Type = DataTypeEnum.adLongVarWChar;
                    table.Columns.Append(v_Domain, v_Domain.Type, 0);

                    Column v_RememberDomain = (Column)Activator.CreateInstance(typeColumn);
                    v_RememberDomain.Name = "RememberDomain";
                    v_RememberDomain.Type = DataTypeEnum.adBoolean;
                    table.Columns.Append(v_RememberDomain, v_RememberDomain.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, v_Domain, null, null);
                    cat.Tables.Append(table);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create enterpriseDomain table failure: ex" + ex);
            } 
        }

        public void UpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            mHandler.postAction(() =>
            {
                UpdateEnterpriseDomain_Priv(domain);
            });
        }
        
       
        private void UpdateEnterpriseDomain_Priv(DBEnterpriseDomain domain)
        {
            
            string TbName = enterpriseDomainTableName;

            try
            {
                // Runs the creator when the table or either column is missing; the creator itself
                // acts only when the table is absent.
                if (!IsTableExisting(TbName) || !CheckField(TbName, "Domain") || !CheckField(TbName, "RememberDomain"))
                    CreateEnterpriseDomainDBTable_priv();
                // The delete runs before the insert, so after both succeed the table holds just
                // the row written here. If the insert throws after the delete, the catch logs it
                // and the table is left empty.
                string sqldelete  = " delete from " + TbName;
                string sql = "insert into " + TbName + " ([Domain],[RememberDomain])  values (@Domain,@RememberDomain)";
              
                OleDbConnection conn = GetOleDbConnection();

                OleDbCommand deletecommand = new OleDbCommand(sqldelete, conn);
                OleDbCommand command=new OleDbCommand(sql, conn);
                // OLE DB binds parameters by position, so the AddWithValue order has to match the
                // order of the placeholders in the insert.
                command.Parameters.AddWithValue("@Domain", domain.Domain);
                command.Parameters.AddWithValue("@RememberDomain", domain.RememberDomain);
                
                
                int ret1 = deletecommand.ExecuteNonQuery();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("update EnterpriseDomain failure");
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("UpdateEnterpriseDomain_Priv error:{0}", e));
            }
        }

        public DBEnterpriseDomain GetEnterpriseDomain()
        {
            // The new DBEnterpriseDomain is replaced by the _priv result, which is null when the
            // table has no row or the read fails before a row is mapped.
            DBEnterpriseDomain domain = new DBEnterpriseDomain();
            mHandler.sendAction(() =>
            {

                domain= GetEnterpriseDomain_priv();
            });
            return domain;
        }
        private DBEnterpriseDomain GetEnterpriseDomain_priv()
        {
            DBEnterpriseDomain domain = null;
            String TbName = enterpriseDomainTableName;
            try
            {
                if (!IsTableExisting(TbName) || !CheckField(TbName, "Domain") || !CheckField(TbName, "RememberDomain"))
                    CreateEnterpriseDomainDBTable_priv();
                String sql = "select * from " + TbName;
                OleDbDataAdapter adp = new OleDbDataAdapter(sql, GetOleDbConnection());
                DataSet ds = new DataSet();
                adp.Fill(ds, TbName);
                DataRowCollection rows = ds.Tables[TbName].Rows;
                if (rows.Count == 0)
                    domain = null;
                else
                {
                    domain = new DBEnterpriseDomain();
                    domain.Domain = rows[0]["Domain"].ToString();
                    // RememberDomain goes through ToString and Convert.ToBoolean, so the stored
                    // value must render as True or False. DBNull renders as empty, and the
                    // FormatException goes to the catch, leaving a domain with only Domain set.
                    domain.RememberDomain = Convert.ToBoolean(rows[0]["RememberDomain"].ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("GetEnterpriseDomain_priv error:{0}", e));
            }
            return domain;
        }
        #endregion

        #region EnteringTone       
        public void CreateEnteringTone()
        {
	        // Like the other creators, it runs through sendAction from createTables.
	        mHandler.sendAction(() =>
	        {
                CreateEnteringTone_priv();
	        });
        }
        private void CreateEnteringTone_priv()
        {
            try
            {
                Type typeCatalog = Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4"));
                Catalog cat = (Catalog)Activator.CreateInstance(typeCatalog);
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(enteringToneTableName))
                {
                    Type typeCoon = Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4"));
                    Connection conn = (Connection)Activator.CreateInstance(typeCoon);
                    conn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = conn;
                    Type typeTable = Type.GetTypeFromCLSID(new Guid("00000609-0000-0010-8000-00AA006D2EA4"));
                    Table table = (Table)Activator.CreateInstance(typeTable);
                    table.Name = enteringToneTableName;
                    Type typeColumn = Type.GetTypeFromCLSID(new Guid("0000061B-0000-0010-8000-00AA006D2EA4"));
                    // One boolean column, enableEnteringTone, which is also the primary key.
                    Column v_Domain = (Column)Activator.CreateInstance(typeColumn);
                    v_Domain.Name = "enableEnteringTone";
                    v_Domain.Type = DataTypeEnum.adBoolean;
                    table.Columns.Append(v_Domain, v_Domain.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, v_Domain, null, null);
                    cat.Tables.Append(table);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create enableEnteringTone table failure: ex" + ex);
            } 
        }

        public void UpdateEnteringTone(bool flag)
        {
	        mHandler.postAction(() =>
	        {
		        UpdateEnteringTone_priv(flag);
	        });
        }
        
       
        private void UpdateEnteringTone_priv(bool flag)
        {
            
            string TbName = enteringToneTableName;

            try
            {
                if (!IsTableExisting(TbName) || !CheckField(TbName, "enableEnteringTone"))
                    CreateEnteringTone_priv();
                // Same delete-then-insert as UpdateEnterpriseDomain_Priv, so the table keeps a
                // single flag row.
                string sqldelete  = " delete from " + TbName;
                string sql = "insert into " + TbName + " ([enableEnteringTone])  values (@enableEnteringTone)";
              
                OleDbConnection conn = GetOleDbConnection();

                OleDbCommand deletecommand = new OleDbCommand(sqldelete, conn);
                OleDbCommand command=new OleDbCommand(sql, conn);
                command.Parameters.AddWithValue("@enableEnteringTone", flag);
                
                
                int ret1 = deletecommand.ExecuteNonQuery();
                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("update EnteringTone failure");
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("UpdateEnteringTone_priv error:{0}", e));
            }
        }

        public bool GetEnteringTone()
        {
	        // Defaults to true, as does the _priv method when its read fails, so callers see the
	        // tone enabled unless a stored false is read.
	        bool ret = true;
	        mHandler.sendAction(() =>
	        {
		        ret = GetEnteringTone_priv();
	        });
            return ret;
        }
        private bool GetEnteringTone_priv()
        {
            log.Info("start GetEnteringTone_priv");
            bool enable = true;
        	string TbName = enteringToneTableName;
            try
            {
                if (!IsTableExisting(TbName) || !CheckField(TbName, "enableEnteringTone"))
                    CreateEnteringTone_priv();
        		String sql = "select * from " + TbName;
                OleDbDataAdapter adp = new OleDbDataAdapter(sql, GetOleDbConnection());
                DataSet ds = new DataSet();
                adp.Fill(ds, TbName);
                DataRowCollection rows = ds.Tables[TbName].Rows;
                // An empty table is seeded with true by calling UpdateEnteringTone_priv directly,
                // since this already runs inside a handler action; later reads then find a row.
                if(rows.Count == 0){
                    enable = true;
                    UpdateEnteringTone_priv(enable);
                }
                else{
                    // A DBNull flag renders as empty, and Convert.ToBoolean throws into the catch,
                    // which leaves enable at true.
                    enable =  Convert.ToBoolean(rows[0]["enableEnteringTone"].ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("GetEnteringTone_priv error:{0}", e));
            }
            log.Info("end GetEnteringTone_priv");
            return enable;
        }

        #endregion

        #region FirstExperience
        public void CreateFirstExperience()
        {
            mHandler.sendAction(() =>
            {
                CreateFirstExperience_priv();
            });
        }
        private void CreateFirstExperience_priv()
        {
            try
            {
                Type typeCatalog = Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4"));
                Catalog cat = (Catalog)Activator.CreateInstance(typeCatalog);
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(firstExperienceTableName))
                {
                    Type typeCoon = Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4"));
                    Connection conn = (Connection)Activator.CreateInstance(typeCoon);
                    conn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = conn;
                    Type typeTable = Type.GetTypeFromCLSID(new Guid("00000609-0000-0010-8000-00AA006D2EA4"));
                    Table table = (Table)Activator.CreateInstance(typeTable);
                    table.Name = firstExperienceTableName;
                    Type typeColumn = Type.GetTypeFromCLSID(new Guid("0000061B-0000-0010-8000-00AA006D2EA4"));
                    // userID (text, also the primary key) and hasLogined (boolean); a user has at
                    // most one row.
                    Column v_userid = (Column)Activator.CreateInstance(typeColumn);
                    v_userid.Name = "userID";
                    v_userid.Type = DataTypeEnum.adVarWChar;
                    table.Columns.Append(v_userid, v_userid.Type, 0);

                    Column v_hasLogined = (Column)Activator.CreateInstance(typeColumn);
                    v_hasLogined.Name = "hasLogined";
                    v_hasLogined.Type = DataTypeEnum.adBoolean;
                    table.Columns.Append(v_hasLogined, v_hasLogined.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, v_userid, null, null);
                    cat.Tables.Append(table);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create enableEnteringTone table failure: ex" + ex);
            } 
        }

        public bool getUserFirstExperience(string userid)
        {
            // False comes back when the user has no row or the read fails.
            bool ret = false;
            mHandler.sendAction(() =>
            {
                ret = getUserFirstExperience_priv(userid);
            });
            return ret;
        }
        private bool getUserFirstExperience_priv(string userid)
        {
            bool state = false;
            string TbName = firstExperienceTableName;
            try
            {
                if ( !IsTableExisting(TbName) || !CheckField(TbName, "userID") ||!CheckField(TbName, "hasLogined"))
                    CreateFirstExperience_priv();
                String sql = "select * from " + TbName + " where userID=@userID";
                OleDbDataAdapter adp = new OleDbDataAdapter(sql, GetOleDbConnection());
                // A null userid is looked up as the empty string.
                adp.SelectCommand.Parameters.AddWithValue("@userID", userid ?? string.Empty);
                DataSet ds = new DataSet();
                adp.Fill(ds, TbName);
                DataRowCollection rows = ds.Tables[TbName].Rows;
                if(rows.Count != 0)
                {
                    state = Convert.ToBoolean(rows[0]["hasLogined"].ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("getUserFirstExperience_priv error:{0}", e));
            }
            return state;
        }

        public void AddUserFirstExperience(string userid)
        {
            mHandler.postAction(() =>
            {
                AddUserFirstExperience_priv(userid);
            });
        }


        private void AddUserFirstExperience_priv(string userid)
        {
            string TbName = firstExperienceTableName;

            try
            {
                if ( !IsTableExisting(TbName) || !CheckField(TbName, "userID") ||!CheckField(TbName, "hasLogined"))
                    CreateFirstExperience_priv();
                // hasLogined is written as true. userID is the primary key, so a second add for
                // the same user fails the insert, and the catch logs it.
                string sql = "insert into " + TbName + " ([userID],[hasLogined])  values (@userID,@hasLogined)";

                OleDbCommand command = new OleDbCommand(sql, GetOleDbConnection());
                command.Parameters.AddWithValue("@userID", userid);
                command.Parameters.AddWithValue("@hasLogined", true);

                int ret = command.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add FirstExperience failure");
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("AddUserFirstExperience_priv error:{0}", e));
            }
        }
        #endregion
        #region userLoginAutologin
        private void CreateUserLoginAutoTable()
        {
            // createTables runs this through sendAction like the other creators.
            mHandler.sendAction(() =>
            {
                CreateUserLoginAutoTable_priv();
            });
        }
        private void CreateUserLoginAutoTable_priv()
        {
            try
            {
                Type typeCatalog = Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4"));
                Catalog cat = (Catalog)Activator.CreateInstance(typeCatalog);
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }
                if (!IsTableExisting(userLoginAutoTableName))
                {
                    Type typeCoon = Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4"));
                    Connection conn = (Connection)Activator.CreateInstance(typeCoon);
                    conn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = conn;
                    Type typeTable = Type.GetTypeFromCLSID(new Guid("00000609-0000-0010-8000-00AA006D2EA4"));
                    Table table = (Table)Activator.CreateInstance(typeTable);
                    table.Name = userLoginAutoTableName;

                    // The four columns are appended with no key. The primary key over user and
                    // password is added after the ADODB connection is closed, through SQL on the
                    // shared OLE DB connection.
                    Column usernameColumn = AddColumnToTable(table,"user", DataTypeEnum.adLongVarWChar);
                    Column passwordColumn = AddColumnToTable(table, "password", DataTypeEnum.adLongVarWChar);
                    AddColumnToTable(table, "startTime", DataTypeEnum.adDate);
                    AddColumnToTable(table, "loginResponseInfo", DataTypeEnum.adLongVarWChar);
                      
                    cat.Tables.Append(table);
                    conn.Close();
                    alterTablePrimaryKey(userLoginAutoTableName, new string[] { usernameColumn.Name, passwordColumn.Name });
                }
            }
            catch (Exception ex)
            {
                log.Error("create enterpriseDomain table failure: ex" + ex);
            }
        }
        /// <summary>
        /// 修改数据库表主键
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <param name="keys">key列的名称</param>
        private bool alterTablePrimaryKey(string tablename, string[] keys)
        {
            try
            {
                // Returns false when the table is missing, keys is null or empty, every name is
                // blank, or the statement throws (logged).
                if (!IsTableExisting(tablename) || keys == null || keys.Length < 1)
                    return false;
                string keyStr = string.Empty;
                foreach (string key in keys)
                {
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        continue;
                    }
                    // Each non-blank name is quoted and followed by a comma. For {"user",
                    // "password"} this gives 'user','password', and the trailing comma is trimmed
                    // below, giving alter table T add primary key ('user','password').
                    keyStr += "'" + key + "',";
                }
                if (string.IsNullOrWhiteSpace(keyStr))
                    return false;
                keyStr = keyStr.TrimEnd(",".ToCharArray());

                string sql = "alter table " + tablename + " add primary key (" + keyStr + ")";
                OleDbCommand command = new OleDbCommand(sql, GetOleDbConnection());
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error("alter table:" + tablename + " primary keys error " + ex);
                return false;
            }
            return true;
        }

        private Column AddColumnToTable(Table table,string ColumnName, DataTypeEnum columnType)
        {
            Type typeColumn = Type.GetTypeFromCLSID(new Guid("0000061B-0000-0010-8000-00AA006D2EA4"));
            // Created from the column CLSID, then named, typed and appended with defined size 0.
            // The column is returned so the caller can reuse its Name.
            Column v_user = (Column)Activator.CreateInstance(typeColumn);
            v_user.Name = ColumnName;
            v_user.Type = columnType; 
            table.Columns.Append(v_user, v_user.Type, 0);
            return v_user;
        }


        public UserLoginAutoInfo getUserAutoLoginInfo(string username,string pwd)
        {
            // Null comes back when no row matches both values or the read fails.
            UserLoginAutoInfo lastLoginRep = null;
            mHandler.sendAction(() =>
            {
                lastLoginRep = getUserAutoLoginInfo_priv(username, pwd);
            });
            return lastLoginRep;
        }

        private UserLoginAutoInfo getUserAutoLoginInfo_priv(string username,string pwd)
        {
            UserLoginAutoInfo lastLoginRep = null;
            string TbName = userLoginAutoTableName;
            try
            {
                // The creator runs when the table or any of the four columns is missing; as
                // elsewhere, it acts only when the table is absent.
                if (!IsTableExisting(TbName) || !CheckField(TbName, "user") || !CheckField(TbName, "password") || !CheckField(TbName, "startTime") || !CheckField(TbName, "loginResponseInfo"))
                    CreateUserLoginAutoTable_priv();
                // Matches on both user and password. Null arguments become empty strings, and the
                // parameters are added in placeholder order because OLE DB binds them by position.
                String sql = "select * from " + TbName + " where user=@user and password=@password";
                OleDbDataAdapter adp = new OleDbDataAdapter(sql, GetOleDbConnection());
                adp.SelectCommand.Parameters.AddWithValue("@user", username ?? string.Empty);
                adp.SelectCommand.Parameters.AddWithValue("@password", pwd ?? string.Empty);
                DataSet ds = new DataSet();
                adp.Fill(ds, TbName);
                DataRowCollection rows = ds.Tables[TbName].Rows;
                if (rows.Count != 0)
                {
                    // lastLoginRep is assigned only after the whole initializer succeeds. An empty
                    // or unparsable startTime makes DateTime.Parse throw into the catch, and null
                    // is returned.
                    lastLoginRep = new UserLoginAutoInfo
                    {
                        loginResponseInfo = rows[0]["loginResponseInfo"].ToString(),
                        userName = rows[0]["user"].ToString(), 
                        passeord = rows[0]["password"].ToString(),
                        startTime = DateTime.Parse( rows[0]["startTime"].ToString())
                    };
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("getUserAutoLoginInfo_priv error:{0}", e));
            }
            return lastLoginRep;
        }

        public void updateOrAddUserAutoLoginInfo(string username, string pwd,DateTime startTime,string loginResponseInfo)
        {
            // Hands the four values to the handler with postAction, the same path as
            // UpdateEnterpriseDomain and AddUserFirstExperience.
            mHandler.postAction(() =>
            {
                upadteOrAddUserAutoLoginInfo_priv(username, pwd, startTime, loginResponseInfo);
            });
        }
        #endregion
    }
}
