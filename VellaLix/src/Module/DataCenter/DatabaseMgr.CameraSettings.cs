/*
 * Stores and reads camera presets, per-camera image settings, the microphone-to-camera auto switch
 * map, a notification floor value and login users in the Access database reached through
 * GetOleDbConnection. Each public method hands its work to mHandler with sendAction or postAction,
 * and a matching _Priv method runs the SQL. getLoginUserList and getLoginUser answer through
 * mCallbacks instead of returning a value. Upserts ask IsEntryExisting first, then run an UPDATE
 * or an INSERT. The SQL methods log errors instead of throwing, and the camera setting and user
 * readers rebuild their table when an expected column is missing.
 */
using VellaLix.Service;
using VellaLix.Utils.Common;
using log4net;
using VellaLix.Service.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        #region Camera Preset Operation
        /// <summary>
        /// Reads the whole preset table into a map keyed by location, then by preset index, with
        /// pan, tilt, zoom and image path per entry. It returns null, not an empty map, when the
        /// table has no rows or the query throws. A row whose columns fail to cast (for example a
        /// DBNull) is logged and skipped.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict_Priv(bool isRestoreOp = false)
        {
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> cameraPresetDict = null;
            try
            {
                // The table name is formatted into the SQL text because OleDb parameters can only
                // stand for values, not identifiers.
                string querySql = string.Format("select * from {0};", cameraPresetTableName);
                OleDbCommand odbc_insert = new OleDbCommand(querySql, GetOleDbConnection());
                OleDbDataAdapter odda = new OleDbDataAdapter(odbc_insert);
                DataSet ds = new DataSet();
                // Fill names the resulting DataTable after the table, which is how the lookups
                // below find it.
                odda.Fill(ds, cameraPresetTableName);
                if (ds.Tables[cameraPresetTableName].Rows.Count > 0)
                {
                    cameraPresetDict = new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
                    foreach (DataRow dataRow in ds.Tables[cameraPresetTableName].Rows)
                    {
                        try
                        {
                            // A non-string location or a non-int index throws here, and the
                            // per-row catch below skips that row.
                            string location = (string)dataRow["location"];
                            int index = (int)dataRow["index"];
                            Dictionary<int, DBCameraPresetInfo> presetDict = null;
                            // Rows that share a location go into one inner map; rows ("Hall",1)
                            // and ("Hall",2) give one "Hall" entry holding indexes 1 and 2.
                            if (cameraPresetDict.ContainsKey(location))
                            {
                                presetDict = cameraPresetDict[location];
                            }
                            else
                            {
                                presetDict = new Dictionary<int, DBCameraPresetInfo>();
                                cameraPresetDict.Add(location, presetDict);
                            }
                            DBCameraPresetInfo info = null;
                            // A repeated location/index pair reuses the same info object, so the
                            // later row's values overwrite the earlier ones.
                            if (presetDict.ContainsKey(index))
                            {
                                info = presetDict[index];
                            }
                            else
                            {
                                // The entry is added before its fields are cast, so a row that
                                // fails on panPos or a later column still leaves a default-valued
                                // preset in the map.
                                info = new DBCameraPresetInfo();
                                presetDict.Add(index, info);
                            }
                            info.mCameraPanPos = (int)dataRow["panPos"];
                            info.mCameraTiltPos = (int)dataRow["tiltPos"];
                            info.mCameraZoomPos = (int)dataRow["zoomPos"];
                            info.mCurPosImageCapturePath = (string)dataRow["imagePath"];
                        }
                        catch (Exception ex)
                        {
                            log.Error("fill DBCameraPresetInfo error: " + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("getCameraPresetDict error: " + ex);
            }

            return cameraPresetDict;
        }
        #endregion

        #region Camera Setting Operation

        /// <summary>
        /// Queues removal of every camera setting row through mHandler.sendAction; the SQL runs in
        /// clearAllCameraSetting_Priv.
        /// </summary>
        public void clearAllCameraSetting() 
        {
            mHandler.sendAction(() =>
            {
                clearAllCameraSetting_Priv();
            });
        }

        void clearAllCameraSetting_Priv()
        {
            try
            {
                string tableName = cameraSettingTableName;
                string query = "delete from " + tableName;

                using (OleDbCommand odbc_clear = new OleDbCommand(query, GetOleDbConnection()))
                {
                    // ExecuteNonQuery returns the number of affected rows, so clearing a table
                    // that is already empty also takes the error branch.
                    int ret = odbc_clear.ExecuteNonQuery();
                    if (ret <= 0)
                    {
                        log.Error("clear cameraSettingTable failure");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("clear cameraSettingTable exception: " + ex);
            }
        }

        /// <summary>
        /// Queues deletion of the single settings row whose mCameraKeyId equals KeyId.
        /// </summary>
        public void delCameraSetting(string KeyId)
        {
            mHandler.sendAction(() =>
            {
                delCameraSetting_Priv(KeyId);
            });
        }

        void delCameraSetting_Priv(string KeyId)
        {
            try
            {
                string tableName = cameraSettingTableName;
                string query = "delete from " + tableName + " where mCameraKeyId=@key";
                OleDbCommand odbc_del = new OleDbCommand(query, GetOleDbConnection());
                // The key travels as a parameter, not concatenated into the SQL text.
                odbc_del.Parameters.AddWithValue("@key", KeyId);
                int ret = odbc_del.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("delete cameraSetting (" + KeyId + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("delete cameraSetting exception: " + ex);
            }
        }

        /// <summary>
        /// Queues an upsert of config; updateCameraSetting_Priv decides between insert and update.
        /// </summary>
        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
            mHandler.sendAction(() =>
            {
                updateCameraSetting_Priv(config);
            });
        }

        /// <summary>
        /// Upserts one camera's image settings. IsEntryExisting on mCameraKeyId picks an UPDATE of
        /// the existing row or an INSERT of a new one. Exceptions and zero affected rows are only
        /// logged. getAllCameraSetting_Priv also calls it to write rows back after rebuilding the
        /// table.
        /// </summary>
        void updateCameraSetting_Priv(DBCameraParamSettingInfo config, bool isRestoreOp = false)
        {
            try
            {
                string tableName = cameraSettingTableName;
                string query = "";
                bool entryExists = IsEntryExisting(tableName, "mCameraKeyId", config.mCameraKeyId);
                if (entryExists)
                {
                    // In the update branch the numeric and boolean values are written into the SQL
                    // text with ToString, which leaves @key as the only placeholder.
                    query = "update " + tableName + " set [mSaturation]=" + config.mSaturation.ToString() + ",[mChroma]=" + config.mChroma.ToString()
                            + ",[mBrightness]=" + config.mBrightness.ToString() + ",[mContrast]=" + config.mContrast.ToString()
                            + ",[mAcutance]=" + config.mAcutance.ToString() + ",[mFlipVertical]=" + config.mFlipVertical.ToString()
                            + ",[mBrightnessCap]=" + config.mBrightnessCap.ToString()
                            + " where mCameraKeyId=@key";
                }
                else
                {
                    query = "insert into " + tableName
                            + " ([mCameraKeyId], [mSaturation], [mChroma], [mBrightness], [mContrast], [mAcutance], [mFlipVertical], [mBrightnessCap])"
                            + " values (@key,@mSaturation,@mChroma,@mBrightness,@mContrast,@mAcutance,@mFlipVertical,@mBrightnessCap)";
                }

                // The same eight parameters are added for both statements. OleDb binds them by
                // position, so @key comes first: it fills the first placeholder of the insert and
                // the single placeholder of the update.
                OleDbCommand odbc = new OleDbCommand(query, GetOleDbConnection());
                odbc.Parameters.AddWithValue("@key", config.mCameraKeyId);
                odbc.Parameters.AddWithValue("@mSaturation", config.mSaturation);
                odbc.Parameters.AddWithValue("@mChroma", config.mChroma);
                odbc.Parameters.AddWithValue("@mBrightness", config.mBrightness);
                odbc.Parameters.AddWithValue("@mContrast", config.mContrast);
                odbc.Parameters.AddWithValue("@mAcutance", config.mAcutance);
                odbc.Parameters.AddWithValue("@mFlipVertical", config.mFlipVertical);
                odbc.Parameters.AddWithValue("@mBrightnessCap", config.mBrightnessCap);
                int ret = odbc.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add/update CameraSetting (" + config.mCameraKeyId + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update CameraSetting exception: " + ex);
            }
        }

        /// <summary>
        /// Returns whatever getAllCameraSetting_Priv assigned inside the handler action by the time
        /// sendAction returns. The value stays null for an empty table or a failed read.
        /// </summary>
        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            List<DBCameraParamSettingInfo> setting = null;
            mHandler.sendAction(() =>
            {
                setting = getAllCameraSetting_Priv();
            });

            return setting;
        }

        /// <summary>
        /// Loads every camera settings row into a list, or returns null when the table is empty or
        /// the query throws. When the table lacks the mBrightnessCap column, it also rebuilds the
        /// table as shown below.
        /// </summary>
        List<DBCameraParamSettingInfo> getAllCameraSetting_Priv(bool isRestoreOp = false)
        {
            List<DBCameraParamSettingInfo> settingList = null;
            try
            {
                string querySql = string.Format("select * from {0};", cameraSettingTableName);
                OleDbCommand odbc_insert = new OleDbCommand(querySql, GetOleDbConnection());
                OleDbDataAdapter odda = new OleDbDataAdapter(odbc_insert);
                DataSet ds = new DataSet();
                odda.Fill(ds, cameraSettingTableName);
                if (ds.Tables[cameraSettingTableName].Rows.Count > 0)
                {
                    // Set when a row is read from a table without mBrightnessCap. All rows share
                    // one column set, so once any row reaches that check, the flag holds for the
                    // whole table.
                    bool hasNoBrightnessCap = false;
                    settingList = new List<DBCameraParamSettingInfo>();
                    foreach (DataRow dataRow in ds.Tables[cameraSettingTableName].Rows)
                    {
                        try
                        {
                            DBCameraParamSettingInfo setting = new DBCameraParamSettingInfo();
                            setting.mCameraKeyId = (string)dataRow["mCameraKeyId"];
                            setting.mSaturation = (int)dataRow["mSaturation"];
                            setting.mChroma = (int)dataRow["mChroma"];
                            setting.mBrightness = (int)dataRow["mBrightness"];
                            setting.mContrast = (int)dataRow["mContrast"];
                            setting.mAcutance = (int)dataRow["mAcutance"];
                            // mFlipVertical is read as a boolean column; a DBNull or other type
                            // throws, and the row is skipped.
                            setting.mFlipVertical = (bool)dataRow["mFlipVertical"];
                            if (dataRow.Table.Columns.Contains("mBrightnessCap"))
                            {
                                // Settings read from a table without this column keep the
                                // DBCameraParamSettingInfo default for mBrightnessCap.
                                setting.mBrightnessCap = (int)dataRow["mBrightnessCap"];
                            }
                            else
                            {
                                hasNoBrightnessCap = true;
                            }
                            settingList.Add(setting);
                        }
                        catch (Exception ex)
                        {
                            log.Error("fill DBCameraSettingInfo error: " + ex);
                        }
                    }

                    // reset database for update table colums
                    if (hasNoBrightnessCap)
                    {
                        // Drops and recreates the table through createCameraSettingTable, then
                        // writes each loaded setting back with updateCameraSetting_Priv. The
                        // recreated table starts empty, so every write takes the insert branch,
                        // which includes mBrightnessCap. Rows that failed to read are not in
                        // settingList and are not written back.
                        delTableByTableName(cameraSettingTableName);
                        createCameraSettingTable();

                        foreach (DBCameraParamSettingInfo setting in settingList) 
                        {
                            updateCameraSetting_Priv(setting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("getCameraSettingDict error: " + ex);
            }

            return settingList;
        }
        #endregion

        #region Camera AutoSwitch Operation

        /// <summary>
        /// Makes sure the Access database file and the auto switch table exist, using ADOX. The
        /// file is created from connectionString when mDBFile is missing. The table is built only
        /// when IsTableExisting reports it absent. Failures are logged, not thrown.
        /// </summary>
        void createCameraAutoSwitchTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        // A failed file creation is logged here, and the method still goes on to
                        // the table check.
                        catalog.Create(connectionString);
                    }
                    catch (Exception ex)
                    {
                        log.Error("create access database failure: " + ex);
                    }
                }

                if (!this.IsTableExisting(cameraAutoSwitchTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    // ADOX needs an open ADODB connection set as the catalog's ActiveConnection
                    // before it can append a table.
                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = cameraAutoSwitchTableName;
                    // The primary key column holds the combined "location-channel" string built by
                    // updateCameraAutoSwitch_priv, such as "Hall-3", up to the 100 characters set
                    // by DefinedSize.
                    var firstKeyColumn = new ADOX.Column();
                    firstKeyColumn.Name = "micLocationAndChannel";
                    firstKeyColumn.Type = ADOX.DataTypeEnum.adVarWChar;
                    firstKeyColumn.DefinedSize = 100;
                    table.Columns.Append(firstKeyColumn, firstKeyColumn.Type, firstKeyColumn.DefinedSize);
                    // Because this column is the primary key, each microphone location and channel
                    // pair has at most one row and so one camera.
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, firstKeyColumn, null, null);
                    // micLocation and micChannel repeat the two parts of the key, so rows can be
                    // deleted by location alone and read back without splitting the key string.
                    table.Columns.Append("micLocation", ADOX.DataTypeEnum.adVarWChar);
                    table.Columns.Append("micChannel", ADOX.DataTypeEnum.adInteger);
                    table.Columns.Append("cameraLocation", ADOX.DataTypeEnum.adVarWChar);
                    table.Columns.Append("isPrimary", ADOX.DataTypeEnum.adBoolean);
                    catalog.Tables.Append(table);
                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create Camera AutoSwitch table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Queues a delete of every auto switch row. Writes in this section go through
        /// mHandler.postAction, while the camera setting writes above use sendAction.
        /// </summary>
        public void clearCameraAutoSwitchConfig()
        {
            mHandler.postAction(() =>
            {
                clearCameraAutoSwitchConfig_priv();
            });
        }

        void clearCameraAutoSwitchConfig_priv()
        {
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string query = "delete from " + tableName;

                OleDbCommand odbc_clear = new OleDbCommand(query, GetOleDbConnection());
                int ret = odbc_clear.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("clear cameraPresetTable exception: " + ex);
            }
        }

        /// <summary>
        /// Queues removal of auto switch rows. A micChannel of -1 selects every channel at
        /// location.
        /// </summary>
        public void delCameraAutoSwitch(string location, int micChannel)
        {
            mHandler.postAction(() =>
            {
                delCameraAutoSwitch_priv(location, micChannel);
            });
        }

        void delCameraAutoSwitch_priv(string location, int micChannel)
        {
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string query = string.Empty;
                // Chooses the filter. For ("Hall", -1), every row with micLocation "Hall" is
                // deleted; for ("Hall", 2), only the row keyed "Hall-2" is deleted. The parameter
                // below uses the same -1 test, so it always matches the chosen column.
                if (micChannel == -1)
                {
                    query = "delete from " + tableName + " where micLocation=@key";
                }
                else
                {
                    query = "delete from " + tableName + " where micLocationAndChannel=@key";
                }
                OleDbCommand odbc_del = new OleDbCommand(query, GetOleDbConnection());
                odbc_del.Parameters.AddWithValue("@key", micChannel == -1 ? location : location + "-" + micChannel.ToString());
                int ret = odbc_del.ExecuteNonQuery();
                // Zero affected rows, such as deleting a pair that was never stored, take the
                // error log.
                if (ret <= 0)
                {
                    log.Error("delete Camera AutoSwitch (" + location + "," + micChannel.ToString() + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("delete Camera AutoSwitch exception: " + ex);
            }
        }

        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            mHandler.postAction(() =>
            {
                updateCameraAutoSwitch_priv(location, micChannel, info);
            });
        }

        /// <summary>
        /// Upserts the camera mapped to one microphone location and channel. The key is location +
        /// "-" + channel, so ("Hall", 3) gives "Hall-3", and IsEntryExisting on that key picks
        /// UPDATE or INSERT. Failures are only logged.
        /// </summary>
        void updateCameraAutoSwitch_priv(string location, int micChannel, DBCameraAutoSwitchInfo info, bool isRestoreOp = false)
        {
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string query = "";
                string primaryKey = location + "-" + micChannel.ToString();
                bool entryExists = IsEntryExisting(tableName, "micLocationAndChannel", primaryKey);
                if (entryExists)
                {
                    query = "update " + tableName + " set [micLocation]=@micLocation,[micChannel]=@micChannel,[cameraLocation]=@cameraLocation"
                            + ",[isPrimary]=@isPrimary"
                            + " where micLocationAndChannel=@key";
                }
                else
                {
                    query = "insert into " + tableName
                            + " ([micLocationAndChannel], [micLocation], [micChannel], [cameraLocation], [isPrimary])"
                            + " values (@key,@micLocation,@micChannel,@cameraLocation,@isPrimary)";
                }

                OleDbCommand odbc = new OleDbCommand(query, GetOleDbConnection());
                // OleDb binds parameters by position, not by name. @key is therefore added first
                // for the insert, where it is the first value, and last for the update, where it
                // appears only in the WHERE clause after the four SET values.
                if (!entryExists)
                {
                    odbc.Parameters.AddWithValue("@key", primaryKey);
                }
                odbc.Parameters.AddWithValue("@micLocation", location);
                odbc.Parameters.AddWithValue("@micChannel", micChannel);
                // info is dereferenced here; a null info throws, and the catch below logs it.
                odbc.Parameters.AddWithValue("@cameraLocation", info.mCameraLocation);
                odbc.Parameters.AddWithValue("@isPrimary", info.mIsPrimaryCamera);
                if (entryExists)
                {
                    odbc.Parameters.AddWithValue("@key", primaryKey);
                }
                int ret = odbc.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add/update Camera AutoSwitch (" + primaryKey + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update Camera AutoSwitch exception: " + ex);
            }
        }

        /// <summary>
        /// Returns the map assigned inside the handler action, which is null for an empty table or
        /// a failed read.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> CameraAutoSwitchDict = null;
            mHandler.sendAction(() =>
            {
                CameraAutoSwitchDict = getCameraAutoSwitchDict_Priv();
            });

            return CameraAutoSwitchDict;
        }

        /// <summary>
        /// Builds the auto switch map as micLocation, then micChannel, then camera location and
        /// primary flag. The key column micLocationAndChannel is not read; both halves come from
        /// their own columns. Returns null when there are no rows or the query throws.
        /// </summary>
        Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict_Priv(bool isRestoreOp = false)
        {
            Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> CameraAutoSwitchDict = null;
            try
            {
                string querySql = string.Format("select * from {0};", cameraAutoSwitchTableName);
                OleDbCommand odbc_query = new OleDbCommand(querySql, GetOleDbConnection());
                OleDbDataAdapter odda = new OleDbDataAdapter(odbc_query);
                DataSet ds = new DataSet();
                odda.Fill(ds, cameraAutoSwitchTableName);
                if (ds.Tables[cameraAutoSwitchTableName].Rows.Count > 0)
                {
                    CameraAutoSwitchDict = new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
                    foreach (DataRow dataRow in ds.Tables[cameraAutoSwitchTableName].Rows)
                    {
                        try
                        {
                            string location = (string)dataRow["micLocation"];
                            int channel = (int)dataRow["micChannel"];
                            Dictionary<int, DBCameraAutoSwitchInfo> cameraAutoSwitchDict = null;
                            if (CameraAutoSwitchDict.ContainsKey(location) == true)
                            {
                                cameraAutoSwitchDict = CameraAutoSwitchDict[location];
                            }
                            else
                            {
                                cameraAutoSwitchDict = new Dictionary<int, DBCameraAutoSwitchInfo>();
                                CameraAutoSwitchDict.Add(location, cameraAutoSwitchDict);
                            }
                            DBCameraAutoSwitchInfo cameraAutoSwitchInfo = null;
                            if (cameraAutoSwitchDict.ContainsKey(channel) == true)
                            {
                                cameraAutoSwitchInfo = cameraAutoSwitchDict[channel];
                            }
                            else
                            {
                                // As with presets, the entry is added before the camera fields are
                                // cast, so a row that fails on cameraLocation or isPrimary leaves
                                // a default entry in the map.
                                cameraAutoSwitchInfo = new DBCameraAutoSwitchInfo();
                                cameraAutoSwitchDict.Add(channel, cameraAutoSwitchInfo);
                            }
                            cameraAutoSwitchInfo.mCameraLocation = (string)dataRow["cameraLocation"];
                            cameraAutoSwitchInfo.mIsPrimaryCamera = (bool)dataRow["isPrimary"];
                        }
                        catch (Exception ex)
                        {
                            log.Error("fill DBCameraAutoSwitch error: " + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("getCameraAutoSwitchDict error: " + ex);
            }

            return CameraAutoSwitchDict;
        }
        #endregion

        #region Notification Operation
        /// <summary>
        /// Queues storing floor under the "floor" key of the utility table.
        /// </summary>
        public void updateNotificationFloor(long floor)
        {
            mHandler.postAction(() =>
            {
                updateNotificationFloor_priv(floor);
            });
        }

        /// <summary>
        /// Writes the "floor" row of the utility table. If the table holds no rows at all, it
        /// inserts the row; otherwise it runs an update keyed on utilityKey. The count covers the
        /// whole table, not just the "floor" key. The value is stored as text, so 1200 becomes
        /// "1200", which getNotificationFloor_Priv parses back.
        /// </summary>
        void updateNotificationFloor_priv(long floor)
        {
            try
            {
                string getRecordCountSql = "select count(1) from utility;";
                string insertSql = "insert into utility (utilityKey, utilityValue) values (@Key, @Value);";
                string updateSql = "update utility set utilityValue = @Value where utilityKey = @Key;";


                OleDbCommand odbc_queryCount = new OleDbCommand(getRecordCountSql, GetOleDbConnection());
                // ExecuteScalar returns the single count value; a null result skips both branches,
                // and nothing is written.
                object ret = odbc_queryCount.ExecuteScalar();

                if (null != ret)
                {
                    // The unboxing cast needs the provider to return the count as an Int32; any
                    // other type throws and is logged below.
                    int total = (int)ret;
                    if (0 == total)
                    {
                        var ps = new OleDbParameter[]
                        {
                            new OleDbParameter("@Key", "floor"),
                            new OleDbParameter("@Value", floor.ToString())
                        };
                        // The count command object is reused: replacing CommandText and adding
                        // parameters turns it into the insert. Parameters.Clear afterwards leaves
                        // the command with no parameters.
                        odbc_queryCount.CommandText = insertSql;
                        odbc_queryCount.Parameters.AddRange(ps);
                        int r = odbc_queryCount.ExecuteNonQuery();
                        if (r <= 0)
                        {
                            log.Warn("updateNotificationFloor_priv, init table data failed!");
                        }
                        else
                        {
                            log.Info(string.Format("updateNotificationFloor_priv, init table successed, records count: {0}.", r));
                        }
                        odbc_queryCount.Parameters.Clear();
                    }
                    else
                    {
                        var ps = new OleDbParameter[]
                       {
                            new OleDbParameter("@Key", "floor"),
                            new OleDbParameter("@Value", floor.ToString())
                       };
                        odbc_queryCount.CommandText = updateSql;
                        odbc_queryCount.Parameters.AddRange(ps);
                        int r = odbc_queryCount.ExecuteNonQuery();
                        if (r <= 0)
                        {
                            log.Warn("updateNotificationFloor_priv, update table data failed!");
                        }
                        else
                        {
                            log.Info(string.Format("updateNotificationFloor_priv, update table successed, records count: {0}.", r));
                        }
                        odbc_queryCount.Parameters.Clear();
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("update Notification failure: " + ex);
            }
        }

        /// <summary>
        /// Returns the stored floor, or 0 when no "floor" row exists or the read fails. The value
        /// comes out of the handler action, as with the other value-returning readers.
        /// </summary>
        public long getNotificationFloor()
        {
            long floor = 0;

            mHandler.sendAction(() =>
            {
                floor = getNotificationFloor_Priv();
            });

            return floor;
        }

        long getNotificationFloor_Priv()
        {
            long floor = 0;
            try
            {
                var ps = new OleDbParameter[]
                       {
                            new OleDbParameter("@Key", "floor")
                       };
                string sql = "select utilityValue from utility where utilityKey = @Key;";
                OleDbCommand odbc = new OleDbCommand(sql, GetOleDbConnection());
                odbc.Parameters.Add(ps[0]);

                object ret = odbc.ExecuteScalar();

                if (ret != null)
                {
                    // Convert.ToInt64 parses the stored text, so "1200" becomes 1200. A DBNull or
                    // non-numeric value throws, and floor stays at 0.
                    floor = Convert.ToInt64(ret);
                }
            }
            catch (Exception ex)
            {
                log.Error("error: " + ex);
            }

            return floor;
        }
        #endregion

        #region LoginUser Operation
        /// <summary>
        /// Delegates straight to getLoginUserListSync_Priv, which runs the query inside
        /// mHandler.sendAction.
        /// </summary>
        public List<DBLoginUserInfo> getLoginUserListSync()
        {
            List<DBLoginUserInfo> userList = null;

            userList = getLoginUserListSync_Priv();

            return userList;
        }

        List<DBLoginUserInfo> getLoginUserListSync_Priv()
        {
            List<DBLoginUserInfo> userList = new List<DBLoginUserInfo>();

            mHandler.sendAction(() =>
            {
                string querySql = string.Format("select * from {0}", usersTableName);
                userList = QueryLoginUserInfos(querySql);
            });

            return userList;
        }

        /// <summary>
        /// Runs a users SELECT with optional parameters and maps each row to a DBLoginUserInfo. It
        /// never returns null: an empty table or a failed query gives an empty list. On unfiltered
        /// queries it also rebuilds a users table that lacks the accountType column.
        /// </summary>
        List<DBLoginUserInfo> QueryLoginUserInfos(string querySql, params OleDbParameter[] parameters)
        {
            List<DBLoginUserInfo> infoList = new List<DBLoginUserInfo>();
            bool hasNoAccountType = true;

            try
            {
                OleDbDataAdapter odda = new OleDbDataAdapter(querySql, GetOleDbConnection());
                // AddRange with an empty params array adds nothing, so unfiltered calls run
                // unchanged.
                odda.SelectCommand.Parameters.AddRange(parameters);
                DataSet ds = new DataSet();
                odda.Fill(ds, usersTableName);
                // Checked before the loop so that a table with no rows still counts as lacking the
                // column. The per-row assignments below give the same value, since every row
                // shares one column set.
                hasNoAccountType = !ds.Tables[usersTableName].Columns.Contains("accountType");

                foreach (DataRow dataRow in ds.Tables[usersTableName].Rows)
                {
                    try
                    {
                        DBLoginUserInfo userInfo = new DBLoginUserInfo();
                        userInfo.userID = (string)dataRow["userID"];
                        userInfo.storePassword = (bool)dataRow["storePassword"];
                        userInfo.password = (string)dataRow["password"];
                        userInfo.autoLogin = (bool)dataRow["autoLogin"];
                        // date is stored as text and parsed to a long; an unparsable value throws,
                        // and the row is skipped.
                        userInfo.date = long.Parse((string)dataRow["date"]);

                        if (!dataRow.Table.Columns.Contains("accountType"))
                        {
                            hasNoAccountType = true;
                        }
                        else
                        {
                            hasNoAccountType = false;
                            userInfo.accountType = (int)dataRow["accountType"];
                        }

                        infoList.Add(userInfo);
                    }
                    catch (Exception ex)
                    {
                        log.Error("fill userlist error: " + ex);
                    }
                }

                // reset database for update table colums
                if (hasNoAccountType && (parameters == null || parameters.Length == 0))
                {
                    // The rebuild runs only for unfiltered queries. A filtered query may hold only
                    // the matching users, and rewriting the recreated table from that list would
                    // drop all the others. Each loaded user is inserted again through
                    // updateLoginUser_priv with its accountType left at the default. Users whose
                    // rows failed to parse are not restored.
                    delTableByTableName(usersTableName);
                    createUsersTable();

                    foreach (DBLoginUserInfo user in infoList)
                    {
                        updateLoginUser_priv(user);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("error: " + ex);
            }

            return infoList;
        }

        /// <summary>
        /// The list is not returned; it is delivered through mCallbacks.onDBGetLoginUserListResult
        /// once the posted action runs.
        /// </summary>
        public void getLoginUserList()
        {
            mHandler.postAction(() =>
            {
                getLoginUserList_priv();
            });
        }

        List<DBLoginUserInfo> getLoginUserList_priv()
        {
            string query = string.Format("select * from {0}", usersTableName);
            List<DBLoginUserInfo> userList = QueryLoginUserInfos(query);

            mCallbacks.onDBGetLoginUserListResult(userList);

            return userList;
        }
        /// <summary>
        /// Returns silently when mHandler is null; the other public methods here call mHandler
        /// without this check.
        /// </summary>
        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
            if (null == mHandler)
            {
                return;
            }

            mHandler.postAction(() =>
            {
                updateLoginUser_priv(userInfo);
            });
        }

        void updateLoginUser_priv(DBLoginUserInfo userInfo)
        {
            if (null == userInfo || string.IsNullOrEmpty(userInfo.userID))
            {
                return;
            }

            try
            {
                string tableName = usersTableName;
                string query = "";
                string userId = userInfo.userID;
                bool entryExists = IsEntryExisting(tableName, "userID", userInfo.userID);
                if (entryExists)
                {
                    // The update also writes accountType, so the column must exist;
                    // QueryLoginUserInfos rebuilds the table when it is missing.
                    query = "update " + tableName + " set [storePassword]=@storePassword,[password]=@password,[autoLogin]=@autoLogin,[date]=@date,[accountType]=@accountType"
                            + " where userID=@key";
                }
                else
                {
                    query = "insert into " + tableName
                            + " ([userID], [storePassword], [password], [autoLogin], [date], [accountType])"
                            + " values (@key,@storePassword,@password,@autoLogin,@date,@accountType)";
                }

                OleDbCommand odbc = new OleDbCommand(query, GetOleDbConnection());
                if (!entryExists)
                {
                    odbc.Parameters.AddWithValue("@key", userId);
                }
                odbc.Parameters.AddWithValue("@storePassword", userInfo.storePassword);
                odbc.Parameters.AddWithValue("@password", userInfo.password);
                odbc.Parameters.AddWithValue("@autoLogin", userInfo.autoLogin);
                odbc.Parameters.AddWithValue("@date", userInfo.date);
                odbc.Parameters.AddWithValue("@accountType", userInfo.accountType);
                if (entryExists)
                {
                    odbc.Parameters.AddWithValue("@key", userId);
                }
                int ret = odbc.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("add/update user(" + userId + ") failure");
                }
            }
            catch (Exception ex)
            {
                log.Error("update user exception: " + ex);
            }
        }

        public void deleteLoginUser(string userID)
        {
            mHandler.postAction(() =>
            {
                deleteLoginUser_priv(userID);
            });
        }

        /// <summary>
        /// Deletes the user row, then that user's call records through clearCallRecordInfoByUser.
        /// The record cleanup runs even when no user row matched, but an exception in the delete
        /// skips it.
        /// </summary>
        void deleteLoginUser_priv(string userID)
        {
            try
            {
                string tableName = usersTableName;
                string query = "delete from " + tableName + " where userID=@key";

                OleDbCommand odbc_del = new OleDbCommand(query, GetOleDbConnection());
                odbc_del.Parameters.AddWithValue("@key", userID);
                int ret = odbc_del.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("delete user(" + userID + ") failure");
                }

                clearCallRecordInfoByUser(userID);
            }
            catch (Exception ex)
            {
                log.Error("delete user exception: " + ex);
            }
        }

        public void clearAllLoginUser()
        {
            mHandler.postAction(() =>
            {
                clearAllLoginUser_priv();
            });
        }

        /// <summary>
        /// Empties the users table with Access's "delete * from" form, then clears all call records
        /// through clearAllCallRecordInfo_priv. An exception during the delete skips the call
        /// record cleanup.
        /// </summary>
        void clearAllLoginUser_priv()
        {
            try
            {
                string tableName = usersTableName;
                string query = "delete * from " + tableName;

                OleDbCommand odbc_clear = new OleDbCommand(query, GetOleDbConnection());
                int ret = odbc_clear.ExecuteNonQuery();
                if (ret <= 0)
                {
                    log.Error("clear users failure");
                }

                clearAllCallRecordInfo_priv();
            }
            catch (Exception ex)
            {
                log.Error("clear users exception: " + ex);
            }
        }
       
        /// <summary>
        /// The result reaches the caller only through mCallbacks.onDBGetLoginUserResult.
        /// </summary>
        public void getLoginUser(string userID)
        {
            mHandler.postAction(() =>
            {
                getLoginUser_priv(userID);
            });
        }

        /// <summary>
        /// Looks up one user by userID. Unless exactly one row matches, both the callback and the
        /// return value get a new default DBLoginUserInfo rather than null, so receivers must tell
        /// "not found" apart by its default fields.
        /// </summary>
        DBLoginUserInfo getLoginUser_priv(string userID)
        {
            DBLoginUserInfo userInfo = new DBLoginUserInfo();
            string querySql = string.Format("select * from {0} where userID=@key", usersTableName);
            // Passing a parameter makes this a filtered read, which keeps QueryLoginUserInfos from
            // rebuilding the users table.
            List<DBLoginUserInfo> userCount = QueryLoginUserInfos(querySql, new OleDbParameter("@key", userID));
            if (null != userCount && 1 == userCount.Count)
            {
                userInfo = userCount[0];
            }

            mCallbacks.onDBGetLoginUserResult(userInfo);

            return userInfo;
        }
        #endregion

        #region Call Record
        /// <summary>
        /// Queues getCallRecordInfoList_priv for userID with false as its second argument; this
        /// method returns nothing itself.
        /// </summary>
        public void getCallRecordInfoList(string userID)
        {
            mHandler.postAction(() =>
            {
                getCallRecordInfoList_priv(userID, false);
            });
        }
        #endregion
    }
}
