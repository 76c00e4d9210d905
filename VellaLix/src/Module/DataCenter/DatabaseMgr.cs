/*
 * Creates the Access tables for users, call history, schedules, enterprise contacts, enterprise
 * group membership and assistant pairing, and reads and writes the proxy setting and the contact
 * tables. Each create method first creates the database file if it is missing, then adds its table
 * through ADOX only when IsTableExisting says it is absent. Public methods run their private
 * counterparts through mHandler.sendAction, and most OleDb failures are logged rather than thrown.
 * The schedule create method also checks an existing table for the meetingType and liveUrl columns
 * and queues a rebuild that saves, drops and restores its rows.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

using log4net;
using Newtonsoft.Json;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter {
	partial class DatabaseMgr : IDatabaseMgr {
		/// <summary>
		/// Users table: userID is a 50-character primary key, so one row per user; the other
		/// columns are appended with size 0, with password and date stored as text, storePassword
		/// and autoLogin as booleans and accountType as an integer.
		/// </summary>
		private void createUsersTable(){
			try{
				ADOX.Catalog catalog = new ADOX.Catalog();
				if (!File.Exists(mDBFile)){
					try{
						catalog.Create(connectionString);
					}catch(Exception e){
						log.Error("create access database failure: "+e);
					}
				}

				if ( !IsTableExisting(usersTableName) ){
					ADODB.Connection connection = new ADODB.Connection();
					connection.Open(connectionString, null, null, -1);


					catalog.ActiveConnection = connection;
					ADOX.Table table = new ADOX.Table();
					table.Name = usersTableName;

					ADOX.Column column1 = new ADOX.Column();
					column1.Name = "userID";
					column1.Type = ADOX.DataTypeEnum.adVarWChar;
					column1.DefinedSize = 50;
					table.Columns.Append(column1, column1.Type, column1.DefinedSize);
					table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

					table.Columns.Append("storePassword", ADOX.DataTypeEnum.adBoolean,0);
					table.Columns.Append("password",      ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("autoLogin",     ADOX.DataTypeEnum.adBoolean, 0);
					table.Columns.Append("date",          ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("accountType",   ADOX.DataTypeEnum.adInteger ,0);

					catalog.Tables.Append(table);
					connection.Close();
				}
			}catch(Exception e){

				log.Error("createUsersTable exception: "+e);
			}
		}

		/// <summary>
		/// Call-history table keyed by a 50-character ID; date is text rather than a date column
		/// and type and category are integers, so filtering or sorting by date works on the string
		/// form.
		/// </summary>
		private void createUserCallHistory(){
			try{
				ADOX.Catalog catalog = new ADOX.Catalog();
				if (!File.Exists(mDBFile)){
					try{
						catalog.Create(connectionString);
					}catch(Exception e){
						log.Error("create access database failure: "+e);
					}
				}

				if ( !IsTableExisting(callHistoryTableName) ){
					ADODB.Connection connection = new ADODB.Connection();
					connection.Open(connectionString, null, null, -1);

					catalog.ActiveConnection = connection;
					ADOX.Table table = new ADOX.Table();
					table.Name = callHistoryTableName;

					ADOX.Column column1 = new ADOX.Column();
					column1.Name = "ID";
					column1.Type = ADOX.DataTypeEnum.adVarWChar;
					column1.DefinedSize = 50;
					table.Columns.Append(column1, column1.Type, column1.DefinedSize);
					table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

					table.Columns.Append("userID",      ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("displayName", ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("dialNumber",  ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("portrailUrl", ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("needPassword",  ADOX.DataTypeEnum.adBoolean, 0);
					table.Columns.Append("type",	    ADOX.DataTypeEnum.adInteger ,0);
					table.Columns.Append("date",		ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("category",	ADOX.DataTypeEnum.adInteger ,0);

					catalog.Tables.Append(table);
					connection.Close();
				}
			}catch(Exception e){
				log.Error("createUserCallHistory exception: "+e);
			}
		}

		/// <summary>
		/// Creates the schedule table with ID as a 50-character primary key and long text for
		/// details and participants. If the table already exists, it loads it to inspect its
		/// columns instead.
		/// </summary>
		private void createUserScheduleTable(){
			try{
				ADOX.Catalog catalog = new ADOX.Catalog();
				if (!File.Exists(mDBFile)){
					try{
						catalog.Create(connectionString);
					}catch(Exception e){
						log.Error("create access database failure: "+e);
					}
				}

				if ( !IsTableExisting(scheduleInfoTableName) ){
					ADODB.Connection connection = new ADODB.Connection();
					connection.Open(connectionString, null, null, -1);

					catalog.ActiveConnection = connection;
					ADOX.Table table = new ADOX.Table();
					table.Name = scheduleInfoTableName;

					ADOX.Column column1 = new ADOX.Column();
					column1.Name = "ID";
					column1.Type = ADOX.DataTypeEnum.adVarWChar;
					column1.DefinedSize = 50;
					table.Columns.Append(column1, column1.Type, column1.DefinedSize);
					table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

					table.Columns.Append("startTime",	ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("endTime",		ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("title",		ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("address",		ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("details",		ADOX.DataTypeEnum.adLongVarWChar, 0);
					table.Columns.Append("owner",		ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("ownerName",	ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("ownerAvatar",	ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("autoInvite",	ADOX.DataTypeEnum.adInteger, 0);
					table.Columns.Append("conferenceNumber", ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("createTime",   ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("week",	     ADOX.DataTypeEnum.adInteger ,0);
					table.Columns.Append("password",	 ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("participants", ADOX.DataTypeEnum.adLongVarWChar , 0);
					table.Columns.Append("beginDay",	 ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("endDay",	     ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("yearWeek",	 ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("dayOfWeek",	 ADOX.DataTypeEnum.adInteger,0);
					table.Columns.Append("meetingType",	 ADOX.DataTypeEnum.adInteger,0);
					table.Columns.Append("periodDetail", ADOX.DataTypeEnum.adVarWChar,0);
					table.Columns.Append("periodIndex",	 ADOX.DataTypeEnum.adInteger,0);
					table.Columns.Append("type",	     ADOX.DataTypeEnum.adInteger,0);
					table.Columns.Append("liveUrl",	     ADOX.DataTypeEnum.adVarWChar,0);

					catalog.Tables.Append(table);
					connection.Close();
				}else {
					// Filling a DataSet from select * brings the table's column schema with the
					// rows, which is how the presence of meetingType and liveUrl is checked.
					String stringDA = "select * from "+ scheduleInfoTableName;

					OleDbDataAdapter dataDA = new OleDbDataAdapter(stringDA, GetOleDbConnection());
					using (OleDbDataAdapter dataSet = dataDA) {
						DataSet _dataSet = new DataSet();
						dataSet.Fill(_dataSet, scheduleInfoTableName);
						if (!_dataSet.Tables[scheduleInfoTableName].Columns.Contains("meetingType") ||
							!_dataSet.Tables[scheduleInfoTableName].Columns.Contains("liveUrl")){
							// A table lacking either column is rebuilt by reCreateScheduleTable,
							// queued through postAction instead of being run inside this call; the
							// rebuilt table has both columns, so the check does not trigger again.
							mHandler.postAction(delegate(){
								reCreateScheduleTable();
							});
						}
					}
				}
			}catch(Exception e){

				log.Error("createScheduleInfoTable exception: "+e);
			}
		}

		/// <summary>
		/// Migrates the schedule table: reads every row into memory, drops the table, recreates it
		/// with the current columns and passes each row to updatScheduleInfo_priv. The rows are
		/// read before the drop because afterwards they exist only in that list. If the drop fails
		/// nothing changes; if the list is null the table is still recreated, but empty.
		/// </summary>
		private void reCreateScheduleTable() {
			List<VellaLix.Service.Types.DBScheduleInfo> scheduleInfoList = getScheduleInfoList_priv(String.Empty, false, false);
			if (delTableByTableName(scheduleInfoTableName)) {
				createUserScheduleTable();
				if (scheduleInfoList != null ) {
					foreach (VellaLix.Service.Types.DBScheduleInfo info in scheduleInfoList) {
						// yearWeek is recomputed from startTime and replaces the stored value only
						// when the result is non-empty and different.
						String yearWeek = GetYearWeek(info.startTime);
						if(yearWeek.Length > 0 && yearWeek != info.yearWeek) {
							info.yearWeek = yearWeek;
						}
						updatScheduleInfo_priv(info, false);
					}
				}
			}
		}

		/// <summary>
		/// Group membership table: id, up to 100 characters and the primary key, holds
		/// userId@groupId, so each user appears at most once per group; groupId is kept separately
		/// for lookups by group.
		/// </summary>
		private void createContactsGroupDataTable(){
			try{
				ADOX.Catalog catalog = new ADOX.Catalog();
				if (!File.Exists(mDBFile)){
					try{
						catalog.Create(connectionString);
					}catch(Exception e){
						log.Error("create access database failure: "+e);
					}
				}

				if ( !IsTableExisting(contactsGroupDataTableName) ){
					ADODB.Connection connection = new ADODB.Connection();
					ADOX.Table table = new ADOX.Table();
					connection.Open(connectionString, null, null, -1);
					catalog.ActiveConnection = connection;
					table.Name = contactsGroupDataTableName;

					ADOX.Column column1 = new ADOX.Column();
					column1.Name = "id";
					column1.Type = ADOX.DataTypeEnum.adVarWChar;
					column1.DefinedSize = 100;
					table.Columns.Append(column1, column1.Type, column1.DefinedSize);
					table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

					table.Columns.Append("groupId", ADOX.DataTypeEnum.adVarWChar, 0);
					catalog.Tables.Append(table);
					connection.Close();
				}
			}catch(Exception e){
				log.Error("createContactsDataTable exception: "+e);
			}
		}

		//proxy info
		public String getProxyInfo(){
			String proxyStr = String.Empty;
			// The caller gets the proxy string the delegate assigned by the time sendAction
			// returns, string.Empty if it did not run.
			mHandler.sendAction(delegate() {
				proxyStr = getProxyInfo_Priv();
			});
			return proxyStr;
		}
		/// <summary>
		/// Reads the first column of the first row; an empty table yields null, and a query or cast
		/// error is logged and gives string.Empty.
		/// </summary>
		private String getProxyInfo_Priv(bool isRestoreOp = false){
			string proxyStr = string.Empty;
			try{

				string commandString = "select * from "+ proxyTableName+";";
				OleDbCommand dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
				proxyStr = (string)dataCmd.ExecuteScalar();

			}catch (Exception e) {
				log.Error("error: "+e);
				proxyStr = string.Empty;
			}
			return proxyStr;
		}

		public void updateProxyInfo(String proxyStr, bool isDefault){
			mHandler.sendAction(delegate() {
				updateProxyInfo_Priv(proxyStr, isDefault);
			});
		}
		/// <summary>
		/// isDefault picks insert for the first value or update otherwise; the update has no WHERE
		/// clause, so it rewrites proxy in every row. A zero row count is logged as a failure.
		/// </summary>
		private void updateProxyInfo_Priv(String proxyStr, bool isDefault, bool isRestoreOp = false) {
			try {
				string commandString = "";
				// OleDb binds parameters by position, so the single @ProxyStr entry fills the one
				// placeholder in either statement.
				OleDbParameter[] paras = new OleDbParameter[] {
					new OleDbParameter("@ProxyStr", proxyStr)
				};
				if (isDefault) {
					commandString = "insert into ["+proxyTableName+"] ([proxy]) values (@ProxyStr);";
				}else {
					commandString = "update ["+proxyTableName+"] set [proxy]=@ProxyStr;";
				}
				OleDbCommand dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
				dataCmd.Parameters.AddRange(paras);

				int rowsAffected = dataCmd.ExecuteNonQuery();
				if (rowsAffected <= 0) {
					log.Error("update proxy info failure");
				}
			} catch (Exception e) {
				log.Error("update proxy info failure: "+e);
			}
		}


		//enterprise group contact
		public List<String> getEntGroupConInfo(String groupId) {
			List<String> outList = null;
			mHandler.sendAction(delegate() {
				outList = getEntGroupConInfo_Priv(groupId);
			});
			return outList;
		}

		/// <summary>
		/// Returns the user ids of one group by splitting each stored id at '@' and keeping the
		/// first piece, so "u1@g7" gives "u1", and a user id that itself contains '@' comes back
		/// cut short, as "a@b@g7" gives "a". A row whose id is a database null fails the cast and
		/// is skipped; a query error returns an empty list.
		/// </summary>
		private List<String> getEntGroupConInfo_Priv(String groupId){
			List<String> contactList = new List<String>();
			OleDbDataAdapter dataDA = null;
			try{

				string commandString = "select * from "+contactsGroupDataTableName+" where groupId=@groupId";
				dataDA = new OleDbDataAdapter(commandString, GetOleDbConnection());
				dataDA.SelectCommand.Parameters.AddWithValue("@groupId", groupId ?? String.Empty);

				DataSet _dataSet = new DataSet();
				dataDA.Fill(_dataSet, contactsGroupDataTableName);
				//get data
				foreach(DataRow _dataRow in _dataSet.Tables[contactsGroupDataTableName].Rows){
					try {
						String id = (string)_dataRow["id"];
						String []ids = id.Split('@');
						if (ids.Length != 0)  {
							contactList.Add(ids[0]);
						}
					}catch(Exception e){
						log.Error("fill enterprise group contact list error: "+e);
					}
				}
			}catch(Exception e){
				log.Error("get enterprise group contact list error: "+e);
			}
			return contactList;
		}

		public void updateEntGroupConInfo(String groupId, List<String> userIds){
			mHandler.sendAction(delegate() {
				updateEntGroupConInfo_Priv(groupId, userIds);
			});
		}

		/// <summary>
		/// Adds missing memberships: each userId is turned into userId@groupId, looked up, and
		/// inserted only if absent, so repeating a call adds no duplicates. A single try covers the
		/// loop, so an exception stops the remaining ids and is logged.
		/// </summary>
		private void updateEntGroupConInfo_Priv(String groupId, List<String> userIds){
			OleDbCommand dataCmd = null;
			try{
				String tableName = contactsGroupDataTableName;
				foreach (String userId in userIds) {
					Object result = null;
					string uniqueId = userId+"@"+groupId;
					string commandString = "select * from "+tableName+" where id=@id";
					dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
					dataCmd.Parameters.AddWithValue("@id", uniqueId);
					result = dataCmd.ExecuteScalar();
					if (result != null){
						continue;
					}
					commandString = "insert into "+tableName+" ([id],[groupId]) values (@id,@groupId)";

					dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
					// Values are bound by position, id then groupId, matching the placeholder
					// order in the insert.
					dataCmd.Parameters.AddWithValue("@id", uniqueId);
					dataCmd.Parameters.AddWithValue("@gourpId", groupId ?? String.Empty);

					int rowsAffected = dataCmd.ExecuteNonQuery();
					if (rowsAffected <= 0) {
						log.Error("add/update enterprise group contact ("+uniqueId+") failure");
					}
				}
			}catch(Exception e){
				log.Error("update enterprise group contact exception: "+e);
			}
		}

		public void deleteEntGroupConInfo(String groupId, List<String> userIds){
			mHandler.sendAction(delegate() {
				deleteEntGroupConInfo_Priv(groupId, userIds);
			});
		}

		/// <summary>
		/// Deletes userId@groupId for each id; a pair that is not present affects no rows and is
		/// logged, and the loop continues with the next id.
		/// </summary>
		private void deleteEntGroupConInfo_Priv(String groupId, List<String> userIds){
			OleDbCommand dataCmd = null;
			try{
				String tableName = contactsGroupDataTableName;
				foreach (String userId in userIds) {
					string uniqueId = userId+"@"+groupId;

					string commandString = "delete from "+tableName+" where id=@id";

					dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
					dataCmd.Parameters.AddWithValue("@id", uniqueId);
					int rowsAffected = dataCmd.ExecuteNonQuery();
					if (rowsAffected <= 0) {
						log.Error("delete enterprise group contact ("+uniqueId+") failure");
					}
				}
			}catch(Exception e){
				log.Error("delete enterprise group contact exception: "+e);
			}
		}

		public void clearAllEntGroupConInfo(){
			mHandler.sendAction(delegate() {
				clearAllEntGroupConInfo_Priv();
			});
		}

		/// <summary>
		/// Removes all membership rows in one statement; on an empty table the zero count is still
		/// logged as a failure.
		/// </summary>
		private void clearAllEntGroupConInfo_Priv(){
			OleDbCommand dataCmd = null;
			try{
				String tableName = contactsGroupDataTableName;
				string commandString = "delete * from " + tableName;
				dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
				int rowsAffected = dataCmd.ExecuteNonQuery();
				if (rowsAffected <= 0) {
					log.Error("clear AllEntGroupConInfo failure");
				}
			}catch(Exception e){
				log.Error("clear AllEntGroupConInfo exception: "+e);
			}
		}

		//enterprise contact
		private void createContactsDataTable(){
			// Enterprise contact table: id is a 50-character primary key; userId, number, name,
			// url and deviceType are text columns, and deviceType is what getEntConInfo_Priv
			// groups by.
			try{
				ADOX.Catalog catalog = new ADOX.Catalog();
				if (!File.Exists(mDBFile)){
					try{
						catalog.Create(connectionString);
					}catch(Exception e){
						log.Error("create access database failure: "+e);
					}
				}

				if ( !IsTableExisting(contactsDataTableName) ){
					ADODB.Connection connection = new ADODB.Connection();
					ADOX.Table table = new ADOX.Table();
					connection.Open(connectionString, null, null, -1);
					catalog.ActiveConnection = connection;
					table.Name = contactsDataTableName;

					ADOX.Column column1 = new ADOX.Column();
					column1.Name = "id";
					column1.Type = ADOX.DataTypeEnum.adVarWChar;
					column1.DefinedSize = 50;
					table.Columns.Append(column1, column1.Type, column1.DefinedSize);
					table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column1, null, null);

					table.Columns.Append("userId", ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("number",  ADOX.DataTypeEnum.adVarWChar, 0);
					table.Columns.Append("name", ADOX.DataTypeEnum.adVarWChar ,0);
					table.Columns.Append("url", ADOX.DataTypeEnum.adVarWChar,0);
					table.Columns.Append("deviceType", ADOX.DataTypeEnum.adVarWChar,0);
					catalog.Tables.Append(table);
					connection.Close();
				}
			}catch(Exception e){


				log.Error("createContactsDataTable exception: "+e);
			}
		}
		/// <summary>
		/// Returns the contacts grouped by the requested device types, computed through
		/// mHandler.sendAction.
		/// </summary>
		public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types){
			Dictionary<string, List<DBEnterpriseContactInfo>> outDic = null;
			mHandler.sendAction(delegate() {
				outDic = getEntConInfo_Priv(types);
			});
			return outDic;
		}

		/// <summary>
		/// Runs one query per type, ordered by name, and adds a dictionary entry only for types
		/// that have rows: for types {"a","b"} where only "a" has contacts, the result has the
		/// single key "a". A null type is queried as "". Repeating a type that has rows makes the
		/// second Add throw, which ends the loop; the entries gathered so far are still returned.
		/// </summary>
		private Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo_Priv(string[] types){
			Dictionary<string, List<DBEnterpriseContactInfo>> outDic = new Dictionary<string, List<DBEnterpriseContactInfo>>();
			try{
				for(int i = 0; i < types.Length; i++) {
					string commandString = "select * from "+contactsDataTableName+" where deviceType=@deviceType order by name";
					DataSet _dataSet = new DataSet();
					using(OleDbDataAdapter dataDA = new OleDbDataAdapter(commandString, GetOleDbConnection())){
						dataDA.SelectCommand.Parameters.AddWithValue("@deviceType", types[i] ?? String.Empty);
						dataDA.Fill(_dataSet, contactsDataTableName);
					}

					List<DBEnterpriseContactInfo> myList = new List<DBEnterpriseContactInfo>();

					//get data
					foreach(DataRow _dataRow in _dataSet.Tables[contactsDataTableName].Rows){
						try {
							DBEnterpriseContactInfo info = new DBEnterpriseContactInfo();
							// Each column is cast to string, so a database null in any of them
							// throws and the whole row is skipped.
							info.id         = (string)_dataRow["id"];
							info.uId     = (string)_dataRow["userId"];
							info.name       = (string)_dataRow["name"];
							info.number     = (string)_dataRow["number"];
							info.url        = (string)_dataRow["url"];
							info.deviceType = (string)_dataRow["deviceType"];
							myList.Add(info);
						}catch(Exception e){
							log.Error("fill enterprise contact list error: "+e);
						}
					}
					if (myList.Count > 0) {
						outDic.Add(types[i], myList);
					}
				}
			}catch(Exception e){
				log.Error("get enterprise contact list error: "+e);
			}
			return outDic;
		}

		/// <summary>
		/// Single-type form: returns null, not an empty list, when that type has no contacts.
		/// </summary>
		public List<DBEnterpriseContactInfo> getEntConInfo(string type){
			string[] types = new string[]{type};
			Dictionary<string, List<DBEnterpriseContactInfo>> outDic = null;
			mHandler.sendAction(delegate() {
				outDic = getEntConInfo_Priv(types);
			});
			if (outDic != null && outDic.ContainsKey(type)) {
				return outDic[type];
			} else {
				return null;
			}
		}

		public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList){
			mHandler.sendAction(delegate() {
				updateEntConInfo_Priv(contactList);
			});
		}

		/// <summary>
		/// Upserts each contact by id: if the select finds a row, all columns are updated,
		/// otherwise a row is inserted; null fields are stored as "". One exception stops the
		/// remaining contacts.
		/// </summary>
		private void updateEntConInfo_Priv(List<DBEnterpriseContactInfo> contactList){
			try{
				String tableName = contactsDataTableName;
				foreach (DBEnterpriseContactInfo info in contactList) {
					Object result = null;
					string commandString = "select * from "+tableName+" where id=@id";
					OleDbCommand dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
					dataCmd.Parameters.AddWithValue("@id", info.id ?? String.Empty);
					result = dataCmd.ExecuteScalar();
					if (result != null){
						commandString = "update " + tableName + " set [id]=@id,[userId]=@userId,[name]=@name,[number]=@number,[url]=@url,[deviceType]=@deviceType where ID=@whereId";
					}else {
						commandString = "insert into "+tableName+" ([id],[userId], [name], [number], [url], [deviceType]) values (@id,@userId,@name,@number,@url,@deviceType)";
					}
					dataCmd = new OleDbCommand(commandString, GetOleDbConnection());
					dataCmd.Parameters.AddWithValue("@id", info.id ?? String.Empty);
					dataCmd.Parameters.AddWithValue("@userId", info.uId ?? String.Empty);
					dataCmd.Parameters.AddWithValue("@name", info.name ?? String.Empty);
					dataCmd.Parameters.AddWithValue("@number", info.number ?? String.Empty);
					dataCmd.Parameters.AddWithValue("@url", info.url ?? String.Empty);
					dataCmd.Parameters.AddWithValue("@deviceType", info.deviceType ?? String.Empty);
					// whereId is added last because, with positional binding, it must fill the
					// WHERE placeholder that follows the six SET placeholders.
					if (result != null) {
						dataCmd.Parameters.AddWithValue("@whereId", info.id ?? String.Empty);
					}

					int rowsAffected = dataCmd.ExecuteNonQuery();
					if (rowsAffected <= 0) {
						log.Error("add/update enterprise contact ("+info.id+") failure");
					}
				}
			}catch(Exception e){
				log.Error("update enterprise contact exception: "+e);
			}
		}

		/// <summary>
		/// Wraps one contact in a list so it goes through the same upsert path.
		/// </summary>
		public void updateEntConInfo(DBEnterpriseContactInfo info){
			List<DBEnterpriseContactInfo> contactList = new List<DBEnterpriseContactInfo>();
			contactList.Add(info);
			mHandler.sendAction(delegate() {
				updateEntConInfo_Priv(contactList);
			});
		}

		/// <summary>
		/// Hands the id list to deleteEntConInfo_Priv through mHandler.sendAction.
		/// </summary>
		public void deleteEntConInfo(List<string> Ids){
			mHandler.sendAction(delegate() {
				deleteEntConInfo_Priv(Ids);
			});
		}

		/// <summary>
		/// Assistant pairing table with a single deviceAddr column, up to 100 characters and the
		/// primary key, so each device address can be stored once.
		/// </summary>
		private void createAssistantPairTable() {
            try {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile)) {
                    try {
                        catalog.Create(connectionString);
                    }catch(Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(assistantPairTableName)) {
                    ADODB.Connection connection = new ADODB.Connection();
                    connection.Open(connectionString, null, null, -1);

                    catalog.ActiveConnection = connection;
                    ADOX.Table table = new ADOX.Table();

                    ADOX.Column column = new ADOX.Column();
                    column.Name = "deviceAddr";
                    column.Type = ADOX.DataTypeEnum.adVarWChar;
                    column.DefinedSize = 100;
                    table.Columns.Append(column, column.Type, column.DefinedSize);
                    table.Name = assistantPairTableName;
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, column, null, null);

                    catalog.Tables.Append(table);
                    connection.Close();
                }
            } catch (Exception e) {
                log.Error("create AssistantPair table failure: ex" + e);
            }
        }
	}
}
