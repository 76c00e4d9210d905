/*
 * 数据库操作，用于存储联系人和最近会话等
 * 
 * 
 */

using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Data;
using ADOX;
using ADODB;
using log4net;

using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    partial class DatabaseMgr : IDatabaseMgr
    {
        #region Call Record Info
        /// <summary>
        /// Reads call records from callHistoryTableName into a list and hands that same list to
        /// mCallbacks.onDBGetCallRecordInfoListResult before returning it. An empty userID reads
        /// every row; a non-empty one reads only that user's rows. A null userID throws at the
        /// Length check, which the outer catch logs, so the callback still gets an empty list.
        /// </summary>
        private List<DBCallRecordInfo> getCallRecordInfoList_priv(string userID, bool isRestoreOp = false)
        {
            List<DBCallRecordInfo> list = new List<DBCallRecordInfo>();
            try
            {
                // OleDb binds parameters by position, not by name. This single parameter lines up
                // with the one placeholder in the filtered query. With an empty userID it is still
                // attached even though that query has no placeholder.
                OleDbParameter[] myOleDbPara =  {
                        new OleDbParameter("@UserID", userID),
                    };

                string queryString = "select * from " + callHistoryTableName + ";";
                if (userID.Length > 0)
                {
                    queryString = "select * from " + callHistoryTableName + " where userID = @UserID;";
                }
                
                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                myOleDbCmd.Parameters.AddRange(myOleDbPara);

                OleDbDataAdapter oleDbDaMain = new OleDbDataAdapter(myOleDbCmd);
                DataSet dsMain = new DataSet();
                // Fill creates a DataTable in dsMain named after callHistoryTableName, so the loop
                // below must look the table up under the same name.
                oleDbDaMain.Fill(dsMain, callHistoryTableName);

                foreach (DataRow row in dsMain.Tables[callHistoryTableName].Rows)
                {
                    // Each row has its own try. A row whose cell does not match the cast type, a
                    // DBNull included, is logged and skipped, and the rows after it are still
                    // read.
                    try
                    {
                        DBCallRecordInfo info = new DBCallRecordInfo();
                        info.id = (string)row["ID"];
                        info.userID = (string)row["userID"];
                        info.displayName = (string)row["displayName"];
                        info.dialNumber = (string)row["dialNumber"];
                        info.portrailUrl = (string)row["portrailUrl"];
                        info.needPassword = (bool)row["needPassword"];
                        info.type = (int)row["type"];
                        // The date column holds text, so it is parsed back to long here.
                        // updateCallRecordInfo_priv writes it with ToString() to match. A value
                        // that is not a valid long throws, and the row is skipped.
                        info.date = long.Parse((string)row["date"]);
                        info.category = (int)row["category"];

                        list.Add(info);
                    }
                    catch (Exception e)
                    {
                        log.Error("fill CallRecordInfoList error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the connection, the command or Fill fails. The records collected
                // before the failure, possibly none, still go to the callback below.
                log.Error("error: " + e);
            }
            // The callback runs on every path, including after errors. It gets the same list
            // object this method returns.
            mCallbacks.onDBGetCallRecordInfoListResult(list);

            return list;
        }

        /// <summary>
        /// Queues the upsert on mHandler through postAction, the same way the other call-record
        /// writers do, and gives no result back to the caller.
        /// </summary>
        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            mHandler.postAction(() =>
            {
                updateCallRecordInfo_priv(callInfo);
            }); 
        }

        /// <summary>
        /// Inserts or updates one call record keyed by callInfo.id. It first checks whether that ID
        /// exists, then builds the matching statement and binds the parameters in the order that
        /// statement's placeholders appear.
        /// </summary>
        private void updateCallRecordInfo_priv(DBCallRecordInfo callInfo, bool isRestoreOp = false)
        {
            try
            {
                string table = callHistoryTableName;
                string sqlStr = "";
                string key = callInfo.id;
                // IsEntryExisting returns false when its own query throws. In that case this
                // method goes on to try an insert.
                bool isExisting = IsEntryExisting(table, "ID", callInfo.id);
                if (isExisting)
                {
                    // In this update statement @key comes last, after the eight column values. The
                    // parameters must be added in exactly that order.
                    sqlStr = "update " + table + " set [userID]=@userID,[displayName]=@displayName"
                        + ",[dialNumber]=@dialNumber,[portrailUrl]=@portrailUrl,[needPassword]=@needPassword"
                        + ",[type]=@type,[date]=@date,[category]=@category"
                        + " where ID=@key";

                }
                else
                {
                    // In this insert statement @key comes first, so the key parameter has to be
                    // the first one added.
                    sqlStr = "insert into " + table + " ([ID],[userID], [displayName], [dialNumber], [portrailUrl],[needPassword],[type],[date],[category]) values (@key,@userID,@displayName,@dialNumber,@portrailUrl,@needPassword,@type,@date,@category)";
                }

                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());

                // OleDb matches parameters by position. That is why @key is added here only for an
                // insert and again after the other values only for an update. Adding it in the
                // wrong place would shift every value into the wrong column.
                if (!isExisting)
                {
                    myOleDbCmd.Parameters.AddWithValue("@key", key);
                }
                myOleDbCmd.Parameters.AddWithValue("@userID", callInfo.userID);
                myOleDbCmd.Parameters.AddWithValue("@displayName", callInfo.displayName);
                myOleDbCmd.Parameters.AddWithValue("@dialNumber", callInfo.dialNumber);
                myOleDbCmd.Parameters.AddWithValue("@portrailUrl", callInfo.portrailUrl);
                myOleDbCmd.Parameters.AddWithValue("@needPassword", callInfo.needPassword);
                myOleDbCmd.Parameters.AddWithValue("@type", callInfo.type);
                // The date is stored as a string so it fits the text column that
                // getCallRecordInfoList_priv parses with long.Parse.
                myOleDbCmd.Parameters.AddWithValue("@date", callInfo.date.ToString());
                myOleDbCmd.Parameters.AddWithValue("@category", callInfo.category);
                if (isExisting)
                {
                    myOleDbCmd.Parameters.AddWithValue("@key", key);
                }

                // ExecuteNonQuery returns the number of affected rows. Zero means the update
                // matched no ID, or the insert added nothing, and that outcome is logged.
                int r = myOleDbCmd.ExecuteNonQuery();

                if (r <= 0)
                {
                    log.Error("add/update CallRecordInfo(" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update CallRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues removal of one record by ID through postAction. Nothing is returned to the
        /// caller.
        /// </summary>
        public void deleteCallRecordInfo(string recordID)
        {
            mHandler.postAction(() =>
            {
                deleteCallRecordInfo_priv(recordID);
            }); 
        }

        private void deleteCallRecordInfo_priv(string recordID)
        {
            try
            {
                string table = callHistoryTableName;
                // If no row has this ID, the delete affects zero rows, and that is logged as a
                // failure below.
                string sqlStr = "delete from " + table + " where ID=@ID";

                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());
                myOleDbCmd.Parameters.AddWithValue("@ID", recordID);
                int r = myOleDbCmd.ExecuteNonQuery();

                if (r <= 0)
                {
                    log.Error("delete CallRecordInfo(" + recordID + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete CallRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues removal of every call record belonging to one user through postAction.
        /// </summary>
        public void clearCallRecordInfoByUser(string userID)
        {
            mHandler.postAction(() =>
            {
                clearCallRecordInfoByUser_priv(userID);
            }); 
        }

        private void clearCallRecordInfoByUser_priv(string userID)
        {
            try
            {
                string table = callHistoryTableName;
                // The asterisk after delete is Access SQL syntax. Without a userID match the
                // statement simply deletes nothing.
                string sqlStr = "delete * from " + table + " where userID=@UserId;";

                OleDbParameter pUserId = new OleDbParameter("@UserId", userID);
                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());
                myOleDbCmd.Parameters.Add(pUserId);
                int r = myOleDbCmd.ExecuteNonQuery();
                // The affected-row count is logged whatever it is, zero included. No failure
                // branch applies here.
                log.Error(string.Format("clear user({0}) callRecordInfo count:{1}", userID, r));
            }
            catch (Exception e)
            {
                log.Error("clear user(" + userID + ") callRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// With waitDone true the work goes through sendAction, the same call hasScheduleById and
        /// getCustomerConfig rely on to have run their action before they read its result.
        /// Otherwise it goes through postAction like the other writers.
        /// </summary>
        public void clearAllCallRecordInfo(bool waitDone = false)
        {
            if (waitDone)
            {
                mHandler.sendAction(() =>
                {
                    clearAllCallRecordInfo_priv();

                });
            }
            else
            {
                mHandler.postAction(() =>
                {
                    clearAllCallRecordInfo_priv();
                });
            }
        }

        /// <summary>
        /// Deletes every row in the call history table without any filter. An already empty table
        /// gives zero affected rows, which is logged as a failure.
        /// </summary>
        private void clearAllCallRecordInfo_priv()
        {
            try
            {
                string table = callHistoryTableName;
                string sqlStr = "delete * from " + table;
                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());
                int r = myOleDbCmd.ExecuteNonQuery();

                if (r <= 0)
                {
                    log.Error("clear user callRecordInfo failure");
                }
            }
            catch (Exception e)
            {
                log.Error("clear user callRecordInfo exception: " + e);
            }
        }
        #endregion

        #region Schedule Info

        /// <summary>
        /// The answer is written into bRet inside the action and read right after sendAction. This
        /// relies on sendAction having run the action before it returns, because otherwise bRet
        /// would still be false.
        /// </summary>
        public bool hasScheduleById(string id)
        {
            bool bRet = false;
            mHandler.sendAction(() =>
            {
                bRet = hasScheduleById_Priv(id);
            });
            return bRet;
        }
        /// <summary>
        /// Returns true only when IsEntryExisting finds a row with this ID. Errors caught inside
        /// IsEntryExisting also come back as false, so false means "not found or not checked".
        /// </summary>
        private bool hasScheduleById_Priv(string id)
        {
            try
            {
                string table = scheduleInfoTableName;
                string key = id;
                if (IsEntryExisting(table, "ID", id))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Warn("hasScheduleById, id: " + id + ", e: " + e);
            }
            return false;
        }
        /// <summary>
        /// Queues a schedule read through postAction. The results reach the caller only through
        /// mCallbacks.onDBScheduleInfoListResult, because report2UI keeps its default of true.
        /// </summary>
        public void getScheduleInfoList(string yearWeek)
        {
            mHandler.postAction(() =>
            {
                getScheduleInfoList_priv(yearWeek);
            }); 
        }

        /// <summary>
        /// Converts a millisecond count since the Unix epoch into a year-and-week string. The epoch
        /// is shifted to local time and the milliseconds are added to it. On any exception the
        /// string stays empty.
        /// </summary>
        private string GetYearWeek(double time)
        {
            string yearWeek = string.Empty;
            try
            {
                DateTime timeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                DateTime timeCur = timeStart.AddMilliseconds(time);

                System.Globalization.GregorianCalendar gc = new System.Globalization.GregorianCalendar();
                // CalendarWeekRule.FirstDay with Sunday means week 1 starts on the year's first
                // day and each new week begins on a Sunday. The result therefore runs from 1 up to
                // 53 or 54.
                int weekOfYear = gc.GetWeekOfYear(timeCur, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                // The week number is appended without padding. Week 5 gives the year followed by
                // "5", and week 15 gives the year followed by "15".
                yearWeek = timeCur.Year.ToString() + weekOfYear.ToString();
            }
            catch (Exception e)
            {
                log.Warn("exception: e: " + e + ",time: " + time);
            }

            return yearWeek;
        }

        /// <summary>
        /// Reads schedules, either all of them or only those whose yearWeek text equals the
        /// argument. When report2UI is true the list is also passed to onDBScheduleInfoListResult.
        /// A null yearWeek throws at Length, which is caught, and an empty list results.
        /// </summary>
        private List<DBScheduleInfo> getScheduleInfoList_priv(string yearWeek, bool report2UI = true, bool isRestoreOp = false)
        {
            List<DBScheduleInfo> list = new List<DBScheduleInfo>();
            try
            {
                string queryString = "select * from " + scheduleInfoTableName;
                // An empty yearWeek means no filter and no ordering. Only the filtered query is
                // sorted by startTime.
                if (yearWeek.Length > 0)
                {
                    queryString = queryString + " where yearWeek=@YearWeek order by startTime";
                }

                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                // The parameter is added under the same condition as the where clause. That keeps
                // the single positional placeholder and the parameter count in step.
                if (yearWeek.Length > 0)
                {
                    myOleDbCmd.Parameters.AddWithValue("@YearWeek", yearWeek);
                }

                OleDbDataAdapter oleDbDaMain = new OleDbDataAdapter(myOleDbCmd);
                DataSet dsMain = new DataSet();
                oleDbDaMain.Fill(dsMain, scheduleInfoTableName);

                foreach (DataRow row in dsMain.Tables[scheduleInfoTableName].Rows)
                {
                    try
                    {
                        DBScheduleInfo info = new DBScheduleInfo();
                        info.id = (string)row["ID"];
                        // startTime, endTime, owner and createTime are stored as text and parsed
                        // back to long. updatScheduleInfo_priv writes them with ToString() to
                        // match.
                        info.startTime = long.Parse((string)row["startTime"]);
                        info.endTime = long.Parse((string)row["endTime"]);
                        info.title = (string)row["title"];
                        info.address = (string)row["address"];
                        info.details = (string)row["details"];
                        info.owner = long.Parse((string)row["owner"]);
                        info.ownerName = (string)row["ownerName"];
                        info.ownerAvatar = (string)row["ownerAvatar"];
                        info.autoInvite = (int)row["autoInvite"];
                        info.conferenceNumber = (string)row["conferenceNumber"];
                        info.createTime = long.Parse((string)row["createTime"]);
                        info.week = (int)row["week"];
                        info.password = (string)row["password"];
                        info.participants = (string)row["participants"];
                        info.beginDay = (string)row["beginDay"];
                        info.endDay = (string)row["endDay"];
                        info.yearWeek = (string)row["yearWeek"];
                        info.dayOfWeek = (int)row["dayOfWeek"];

                        // new fields added in later tables, so need to check it first if they exist
                        if (row.Table.Columns.Contains("meetingType"))
                        {
                            // These three fields are read only when meetingType exists. If they
                            // are absent, the info keeps the values a new DBScheduleInfo starts
                            // with.
                            info.meetingType = (int)row["meetingType"];
                            info.periodDetail = (string)row["periodDetail"];
                            info.periodIndex = (int)row["periodIndex"];
                        }

                        if (row.Table.Columns.Contains("liveUrl"))
                        {
                            // This check is keyed on liveUrl but also reads type. A table with
                            // liveUrl and no type column throws here, and the row is skipped.
                            info.type = (int)row["type"];
                            info.liveUrl = (string)row["liveUrl"];
                        }
                        list.Add(info);
                    }
                    catch (Exception e)
                    {
                        log.Error("fill ScheduleInfo error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            // The list is returned either way. report2UI only decides whether the callback also
            // receives it.
            if (report2UI)
            {
                mCallbacks.onDBScheduleInfoListResult(list);
            }

            return list;
        }

        /// <summary>
        /// Queues a schedule upsert through postAction and returns nothing to the caller.
        /// </summary>
        public void updateScheduleInfo(DBScheduleInfo scheduleInfo)
        {
            mHandler.postAction(() =>
            {
                updatScheduleInfo_priv(scheduleInfo);
            });
        }

        /// <summary>
        /// Same upsert pattern as updateCallRecordInfo_priv, over 23 value columns plus the ID.
        /// Both statements always write meetingType, periodDetail, periodIndex, type and liveUrl,
        /// so the target table needs those columns or the statement throws and is logged.
        /// </summary>
        private void updatScheduleInfo_priv(DBScheduleInfo scheduleInfo, bool isRestoreOp = false)
        {
            try
            {
                string table = scheduleInfoTableName;
                string sqlStr = "";
                string key = scheduleInfo.id;
                bool isExisting = IsEntryExisting(table, "ID", scheduleInfo.id);
                if (isExisting)
                {
                    sqlStr = "update " + table + " set "
                        + "[startTime]=@startTime"
                        + ",[endTime]=@endTime"
                        + ",[title]=@title"
                        + ",[address]=@address"
                        + ",[details]=@details"
                        + ",[owner]=@owner"
                        + ",[ownerName]=@ownerName"
                        + ",[ownerAvatar]=@ownerAvatar"
                        + ",[autoInvite]=@autoInvite"
                        + ",[conferenceNumber]=@conferenceNumber"
                        + ",[createTime]=@createTime"
                        + ",[week]=@week"
                        + ",[password]=@password"
                        + ",[participants]=@participants"
                        + ",[beginDay]=@beginDay"
                        + ",[endDay]=@endDay"
                        + ",[yearWeek]=@yearWeek"
                        + ",[dayOfWeek]=@dayOfWeek"
                        + ",[meetingType]=@meetingType"
                        + ",[periodDetail]=@periodDetail"
                        + ",[periodIndex]=@periodIndex"
                        + ",[type]=@type"
                        + ",[liveUrl]=@liveUrl"
                        + " where ID=@key";
                }
                else
                {
                    sqlStr = "insert into " + table + " ([ID],[startTime],[endTime],[title],[address],[details],[owner],[ownerName],[ownerAvatar],[autoInvite],[conferenceNumber],[createTime],[week],[password],[participants],[beginDay],[endDay],[yearWeek],[dayOfWeek],[meetingType],[periodDetail],[periodIndex],[type],[liveUrl]) values (@key,@startTime,@endTime,@title,@address,@details,@owner,@ownerName,@ownerAvatar,@autoInvite,@conferenceNumber,@createTime,@week,@password,@participants,@beginDay,@endDay,@yearWeek,@dayOfWeek,@meetingType,@periodDetail,@periodIndex,@type,@liveUrl)";
                }
                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());
                // @key is the first placeholder of the insert and the last of the update. The
                // positional binding of OleDb needs it added here for insert and again at the end
                // for update.
                if (!isExisting)
                {
                    myOleDbCmd.Parameters.AddWithValue("@key", key);
                }
                // Long values go in as strings to match the text columns read back with
                // long.Parse.
                myOleDbCmd.Parameters.AddWithValue("@startTime", scheduleInfo.startTime.ToString());
                myOleDbCmd.Parameters.AddWithValue("@endTime", scheduleInfo.endTime.ToString());
                myOleDbCmd.Parameters.AddWithValue("@title", scheduleInfo.title);
                myOleDbCmd.Parameters.AddWithValue("@address", scheduleInfo.address);
                myOleDbCmd.Parameters.AddWithValue("@details", scheduleInfo.details);
                myOleDbCmd.Parameters.AddWithValue("@owner", scheduleInfo.owner.ToString());
                myOleDbCmd.Parameters.AddWithValue("@ownerName", scheduleInfo.ownerName);
                myOleDbCmd.Parameters.AddWithValue("@ownerAvatar", scheduleInfo.ownerAvatar);
                myOleDbCmd.Parameters.AddWithValue("@autoInvite", scheduleInfo.autoInvite);
                myOleDbCmd.Parameters.AddWithValue("@conferenceNumber", scheduleInfo.conferenceNumber);
                myOleDbCmd.Parameters.AddWithValue("@createTime", scheduleInfo.createTime.ToString());
                myOleDbCmd.Parameters.AddWithValue("@week", scheduleInfo.week);
                myOleDbCmd.Parameters.AddWithValue("@password", scheduleInfo.password);
                myOleDbCmd.Parameters.AddWithValue("@participants", scheduleInfo.participants);
                myOleDbCmd.Parameters.AddWithValue("@beginDay", scheduleInfo.beginDay);
                myOleDbCmd.Parameters.AddWithValue("@endDay", scheduleInfo.endDay);
                myOleDbCmd.Parameters.AddWithValue("@yearWeek", scheduleInfo.yearWeek);
                myOleDbCmd.Parameters.AddWithValue("@dayOfWeek", scheduleInfo.dayOfWeek);
                myOleDbCmd.Parameters.AddWithValue("@meetingType", scheduleInfo.meetingType);
                myOleDbCmd.Parameters.AddWithValue("@periodDetail", scheduleInfo.periodDetail);
                myOleDbCmd.Parameters.AddWithValue("@periodIndex", scheduleInfo.periodIndex);
                myOleDbCmd.Parameters.AddWithValue("@type", scheduleInfo.type);
                myOleDbCmd.Parameters.AddWithValue("@liveUrl", scheduleInfo.liveUrl);
                if (isExisting)
                {
                    myOleDbCmd.Parameters.AddWithValue("@key", key);
                }
                // Zero affected rows, for example when an update finds no matching ID, is logged
                // as a failure. Nothing is reported back to the caller.
                int r = myOleDbCmd.ExecuteNonQuery();
                if (r <= 0)
                {
                    log.Error("add/update ScheduleInfo(" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update ScheduleInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues deletion of one schedule by ID through postAction.
        /// </summary>
        public void deleteScheduleInfo(string id)
        {
            mHandler.postAction(() =>
            {
                deleteScheduleInfo_priv(id);
            });
        }

        /// <summary>
        /// An ID that is not present deletes nothing, and the zero count is logged as a failure.
        /// </summary>
        private void deleteScheduleInfo_priv(string id)
        {
            try
            {
                string table = scheduleInfoTableName;
                string sqlStr = "delete from " + table + " where ID=@ID";
                OleDbCommand myOleDbCmd = new OleDbCommand(sqlStr, GetOleDbConnection());
                myOleDbCmd.Parameters.AddWithValue("@ID", id);
                int r = myOleDbCmd.ExecuteNonQuery();
                if (r <= 0)
                {
                    log.Error("delete ScheduleInfo(" + id + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete ScheduleInfo exception: " + e);
            }
        }
        #endregion

        /// <summary>
        /// Lists the user tables in the OLE DB connection and compares their names with table. The
        /// match is exact and case-sensitive because it uses ==. Any exception is logged and gives
        /// false.
        /// </summary>
        private bool IsTableExisting(string table)
        {
            try
            {
                // The restriction array leaves catalog, schema and name open, and the fourth entry
                // limits the rows to the "TABLE" type.
                DataTable dtSchema = GetOleDbConnection().GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                                            new object[] { null, null, null, "TABLE" });
                for (int i = 0; i < dtSchema.Rows.Count; i++)
                {
                    string tableName = dtSchema.Rows[i]["TABLE_NAME"].ToString();
                    if (tableName == table)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("IsTableExiting exception:\u3000" + e);
            }
            return false;
        }

        /// <summary>
        /// Reports whether any row has keyName equal to keyValue. The table and key names are
        /// pasted into the SQL text, and only the value is a parameter.
        /// </summary>
        private bool IsEntryExisting(string table, string keyName, string keyValue)
        {
            try
            {
                string queryString = "select * from " + table + " where " + keyName + "=@keyValue";
                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                myOleDbCmd.Parameters.AddWithValue("@keyValue", keyValue);
                // ExecuteScalar returns null when no row matches. Any matching row, even one whose
                // first column is DBNull, counts as existing.
                object result = myOleDbCmd.ExecuteScalar();
                if (result != null)
                {
                    // 存在
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return false;
        }

        /// <summary>
        /// Does the same lookup as IsEntryExisting but against SQLite, through mSQLiteConnString.
        /// It opens its own connection and closes it on every return path.
        /// </summary>
        public bool IsEntityExit(string table, string keyName, string keyValue)
        {
            SQLiteConnection connection = null;
            try
            {
                string queryString = "select * from " + table + " where " + keyName + "=@keyValue";
                connection = new SQLiteConnection(mSQLiteConnString);
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = connection;
                    connection.Open();
                    cmd.CommandText = queryString;
                    cmd.Parameters.AddWithValue("@keyValue", keyValue);

                    // A non-null first cell means a match. The connection is closed before the
                    // early return because the later close is skipped on this path.
                    object result = cmd.ExecuteScalar();
                    if (result != null)
                    {
                        // 存在
                        connection.Close();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            // Reached when there is no match or after an exception. The connection may never have
            // opened if the failure happened first, but it is still closed if one was created.
            if(connection != null)
            {
                connection.Close();
            }
            return false;
        }

        #region Customer Config
        /// <summary>
        /// Makes sure the Access file and the customer config table exist. The file is created with
        /// ADOX if missing. The table is then created with one long wide-text column as its primary
        /// key. If the table already exists, its first column is altered to Text when the provider
        /// does not report it as DBTYPE_WLONGVARCHAR.
        /// </summary>
        private void createCustomerConfigTable()
        {
            try
            {
                //创建数据库文件
                Catalog cat = new Catalog();
                // A failure to create the file is only logged, and the table step still runs. The
                // later OLE DB or ADODB calls then throw, and the outer catch logs that.
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }
                // 存在
                if (!IsTableExisting(customerConfigTableName))
                {
                    // ADOX needs an ADODB connection as its ActiveConnection, separate from the
                    // OLE DB connection used elsewhere. The finally closes this connection even
                    // when the append throws.
                    ADODB.Connection conn = new ADODB.Connection();
                    conn.Open(connectionString, null, null, -1);
                    try
                    {
                    cat.ActiveConnection = conn;

                    Table tb = new Table();
                    tb.Name = customerConfigTableName;

                    Column col1 = new Column();
                    col1.Name = "customerConfig";
                    col1.Type = ADOX.DataTypeEnum.adLongVarWChar;

                    tb.Columns.Append(col1, col1.Type, 0);
                    // The only column is also the primary key, so the table can hold at most one
                    // row per distinct config text.
                    tb.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tb);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                else
                {
                    string myCommandString = "select * from " + customerConfigTableName;
                    OleDbCommand comm = new OleDbCommand(myCommandString, GetOleDbConnection());
                    OleDbDataReader myReader = comm.ExecuteReader();
                    // Only the type of the first column is inspected. The reader is closed before
                    // the ALTER command runs on the same connection.
                    string dataType = myReader.GetDataTypeName(0);
                    myReader.Close();
                    if (string.IsNullOrEmpty(dataType) || dataType != "DBTYPE_WLONGVARCHAR")
                    {
                        // The ALTER changes the customerConfig column so that it matches the
                        // wide-text type the create branch uses. The row count is only logged.
                        string alterTableString = "ALTER TABLE " + customerConfigTableName + " ALTER COLUMN customerConfig Text";
                        OleDbCommand comm2 = new OleDbCommand(alterTableString, GetOleDbConnection());
                        int ret = comm2.ExecuteNonQuery();
                        log.Info(string.Format("createCustomerConfigTable, alter:{0}", ret));
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("create CustomerConfig table failure: ex" + e);
            }
        }

        /// <summary>
        /// Writes the config synchronously through sendAction, so the caller goes on only after
        /// that action has been handed off.
        /// </summary>
        public void updateCustomerConfig(DBCustomerInfo info)
        {
            mHandler.sendAction(() =>
            {
                updateCustomerConfig_Priv(info);
            });
        }

        /// <summary>
        /// Stores info as JSON in the single-row config table. It creates the table first if
        /// needed. If no stored text is found, it inserts a row; otherwise it updates every row
        /// with the new JSON, since the update has no where clause.
        /// </summary>
        private void updateCustomerConfig_Priv(DBCustomerInfo info, bool isDefault = false)
        {
            try
            {
                if (!IsTableExisting(customerConfigTableName))
                {
                    createCustomerConfigTable();
                }

                // Serialization happens before any SQL runs. A failure here is caught below and
                // leaves the table unchanged.
                string json = JsonUtil.toJson(info);

                OleDbParameter[] myOleDbPara =  {
                        new OleDbParameter("@JsonInfo", json),
                    };

                string queryString = "select * from " + customerConfigTableName + ";";
                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                // ExecuteScalar gives the first column of the first row. A null or empty value
                // forces the insert path, even when isDefault was passed as false.
                string result = (string)myOleDbCmd.ExecuteScalar();
                if (string.IsNullOrEmpty(result))
                {
                    // 不存在
                    isDefault = true;
                }

                if (isDefault)
                {
                    queryString = "insert into [" + customerConfigTableName + "] ([customerConfig]) values (@JsonInfo);";
                }
                else
                {
                    queryString = "update [" + customerConfigTableName + "] set [customerConfig]=@JsonInfo;";
                }

                myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                // The same parameter array serves both statements, because each one has exactly
                // one placeholder.
                myOleDbCmd.Parameters.AddRange(myOleDbPara);

                int r = myOleDbCmd.ExecuteNonQuery();

                if (r <= 0)
                {
                    log.Error("update customerConfig info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update CustomerConfig info failure: " + e);
            }
        }

        /// <summary>
        /// Runs the read through sendAction and returns what the action stored in config. This
        /// relies on the action having completed before the return.
        /// </summary>
        public string getCustomerConfig()
        {
            string config = string.Empty;
            mHandler.sendAction(() =>
            {
                config =  getCustomerConfig_Priv();
            });
            return config;
        }

        private string getCustomerConfig_Priv()
        {
            string config = string.Empty;

            try
            {
                string queryString = "select * from " + customerConfigTableName;
                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                // An empty table makes ExecuteScalar return null, so the method returns null
                // rather than string.Empty. string.Empty comes back only when an exception is
                // caught before this assignment.
                config = (string)myOleDbCmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return config;
        }
        #endregion

        #region Auto ReCall
        /// <summary>
        /// Same file-and-table creation as createCustomerConfigTable, for the auto-recall table
        /// with a single autoRecall column. It also seeds the table with a default DBAutoRecallInfo
        /// row once the table is created.
        /// </summary>
        private void createAutoRecallTable()
        {
            try
            {
                //创建数据库文件
                Catalog cat = new Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }
                // 存在
                if (!IsTableExisting(autoReCallTableName))
                {
                    // The ADODB connection exists only to let ADOX append the table. It is closed
                    // in the finally before the seeding step uses the OLE DB connection.
                    ADODB.Connection conn = new ADODB.Connection();
                    conn.Open(connectionString, null, null, -1);
                    try
                    {
                    cat.ActiveConnection = conn;

                    Table tb = new Table();
                    tb.Name = autoReCallTableName;

                    Column col1 = new Column();
                    col1.Name = "autoRecall";
                    col1.Type = ADOX.DataTypeEnum.adLongVarWChar;

                    tb.Columns.Append(col1, col1.Type, 0);
                    tb.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tb);
                    }
                    finally
                    {
                        conn.Close();
                    }


                    // Passing true makes updateAutoRecallInfo_Priv insert. Its table check now
                    // finds the table, so it does not call back into this method.
                    DBAutoRecallInfo info = new DBAutoRecallInfo();
                    updateAutoRecallInfo_Priv(info, true);
                }
            }
            catch(Exception e)
            {
                log.Error("create autoRecall table failure: ex" + e);
            }
        }

        /// <summary>
        /// Runs the save through sendAction. isDefault true forces an insert rather than an update.
        /// </summary>
        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault=false)
        {
            mHandler.sendAction(() =>
            {
                updateAutoRecallInfo_Priv(info, isDefault);
            });
        }

        /// <summary>
        /// 判断表是否已经存在
        /// </summary>
        private bool IsTableExistingV2(string tablename)
        {
            //打开数据库文件
            Catalog cat = new Catalog();
            //创建数据库连接
            ADODB.Connection conn = new ADODB.Connection();
            // Unlike IsTableExisting, this method has no try. A failure to open or enumerate
            // propagates to the caller.
            conn.Open(connectionString, null, null, -1);
            cat.ActiveConnection = conn;

            //遍历数据库文件
            Table tb = new Table();
            // ADOX Catalog.Tables may also list system tables and views, while IsTableExisting
            // limits its check to the "TABLE" type.
            foreach (Table t in cat.Tables)
            {
                //判断数据表是否存在
                if (t.Name == tablename)
                {
                    conn.Close();
                    return true;
                }
            }
            conn.Close();
            return false;
        }

        /// <summary>
        /// Stores info as JSON in the auto-recall table, which is created on demand. It inserts
        /// when no stored text is found or when isDefault is true, and otherwise updates every row.
        /// </summary>
        private void updateAutoRecallInfo_Priv(DBAutoRecallInfo info, bool isDefault = false, bool isRestoreOp=false)
        {
            try
            {
                if (!IsTableExisting(autoReCallTableName))
                {
                    createAutoRecallTable();
                }
                string json = JsonUtil.toJson(info);
                string queryString = "select * from " + autoReCallTableName;
                OleDbCommand myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                // A null or empty first cell switches the method to insert, whatever isDefault was
                // on entry.
                string result = (string)myOleDbCmd.ExecuteScalar();
                if (string.IsNullOrEmpty(result))
                {
                    // 不存在
                    isDefault = true;
                }

                queryString = "";
                if (isDefault)
                {
                    queryString = "insert into " + autoReCallTableName + " ([autoRecall]) values (@JsonInfo)";
                }
                else
                {
                    queryString = "update " + autoReCallTableName + " set [autoRecall]=@JsonInfo";
                }

                // A fresh command is built for the write. The only parameter matches the single
                // placeholder in either statement.
                myOleDbCmd = new OleDbCommand(queryString, GetOleDbConnection());
                myOleDbCmd.Parameters.AddWithValue("@JsonInfo", json);

                int r = myOleDbCmd.ExecuteNonQuery();

                if (r <= 0)
                {
                    log.Error("update autoRecall info failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update autoRecall info failure: " + e);
            }
        }
        #endregion
    }
}
