/*
 * Writes meeting groups and rooms into the local SQLite contact tables, and reads people,
 * departments and devices back as ContactItemVo lists for display. Every method opens its own
 * connection from mSQLiteConnString and closes it. Most methods catch and log failures, so callers
 * get an empty or partly filled result instead of an exception. The paged department view is
 * driven by GetContactMainListDataEx, which keeps per-department page counters in shared maps and
 * asks getDepList, getSoftEndList and getHardEndList for their next pages in an order chosen by a
 * string; ClearCurContactPageResource removes the newest of those counters. GetContactMainListData
 * keeps no state and computes offsets straight from pageIndex, while GetContactPage4Search ranks
 * matches by which field matched and how closely.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using VellaLix.Service.RestAPI.Contact;
using System.Data.SQLite;

namespace VellaLix.Module.DataCenter
{

    internal partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// 更新群组信息
        /// </summary>
        /// <param name="infos">要更新的群组信息</param>
        public void UpdateContactGroups(List<GroupTable> infos)
        {
            // Null or empty input is only logged; no connection is opened and nothing is written.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactGroups infos is null" );
                return;
            }
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {

                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        // All inserts share one transaction, so the batch is committed together;
                        // if any insert throws, the rollback undoes the rows already inserted in
                        // this call before the exception goes on to the outer catch.
                        var trans = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach(vo =>
                            {
                                // ToMap turns one group into the column map that Insert writes to
                                // the group table.
                                var map = ToMap(vo);
                                sh.Insert(contactGroupTableName, map);
                            });
                        }
                        catch (Exception)
                        {
                            trans.Rollback();
                            conn.Close();
                            // Rethrown only so the outer catch logs it; the caller itself never
                            // sees the failure.
                            throw;
                        }
                        trans.Commit();
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends here: it is logged and swallowed, so the method returns
                // normally whether or not the rows were stored.
                log.Error("---DB--- UpdateContactGroups failure:  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }
        }

        /// <summary>
        /// 更新会议室
        /// </summary>
        /// <param name="infos">要更新的会议室</param>
        public void UpdateContactRooms(List<RoomTable> infos)
        {
            // Same flow as UpdateContactGroups, applied to the room table: empty input is logged
            // and skipped, the batch runs in one transaction, and failures are logged rather than
            // thrown.
            if (infos == null || infos.Count == 0)
            {
                log.Info("---DB--- UpdateContactRooms infos is null");
                return;
            }
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {

                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(cmd);

                        // One transaction per batch; a throwing insert rolls back every room
                        // inserted so far in this call.
                        var trans = conn.BeginTransaction();
                        try
                        {
                            infos.ForEach(vo =>
                            {
                                var map = ToMap(vo);
                                sh.Insert(contactRoomsTableName, map);
                            });
                        }
                        catch (Exception)
                        {
                            trans.Rollback();
                            conn.Close();
                            throw;
                        }
                        trans.Commit();
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- UpdateContactRooms failure:  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }


        }

        /// <summary>
        /// 取得指定用户的部门名称列表空格分隔
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public string GetDepartmentsStringByUid(string uid)
        {
            // The result is the names of all departments the user belongs to, separated by single
            // spaces, or an empty string when none are found.
            string ret = "";
            // Single quotes in uid are doubled so the value stays one SQL string literal; a null
            // uid concatenates as empty, so the query looks for id ''. Every matching member row
            // is read, and each contributes its own departmentId.
            string sql = "  SELECT * FROM " + contactMemberTableName + " A where A.id = '" + (uid == null ? null : uid.Replace("'", "''")) + "' ";
            var departmentIds = new List<string>();
            using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    conn.Open();

                    var sh = new SQLiteHelper(cmd);
                    // This method has no try/catch, so a database error or a departmentId that is
                    // not a string throws to the caller.
                    DataTable dt = sh.ExecuteReader(sql);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows are only used when the result has a departmentId column; empty ids
                        // are skipped, while a repeated id is kept and its name will appear twice.
                        if (dr.Table.Columns.Contains("departmentId"))
                        {
                            string departmentId = (string)dr["departmentId"];
                            if (!String.IsNullOrEmpty(departmentId))
                            {
                                departmentIds.Add(departmentId);
                            }
                        }
                    }

                    if (departmentIds.Count > 0)
                    {
                        foreach (string departmentId in departmentIds)
                        {
                            // The name lookups reuse the same open connection and helper; each id
                            // is quote-escaped the same way as uid.
                            sql = "SELECT name FROM " + contactDepartmentTableName + " WHERE id = '" + departmentId.Replace("'", "''") + "'";
                            DataTable dataTable = sh.ExecuteReader(sql);
                            // An id with no matching department row adds nothing. Example: ids for
                            // Sales and Support build 'Sales Support ', which the Trim below turns
                            // into 'Sales Support'.
                            if (dataTable?.Rows.Count > 0)
                            {
                                ret += (string)dataTable.Rows[0]["name"];
                                ret += " ";
                            }
                        }
                    }
                }
            }

            ret = ret.Trim();
            return ret;
        }


        /// <summary>
        /// 获得联系人搜索
        /// </summary>
        /// <param name="key"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        public List<ContactItemVo> GetContactPage4Search(string key, int pageIndex, int pageNum = 100)
        {
            // The LIMIT at the end of the query takes pageIndex as the row offset itself, not as a
            // page number: pageIndex 200 with pageNum 100 returns ranked rows 201 to 300.
            var list = new List<ContactItemVo>();
            // Doubling single quotes keeps key inside every literal it is pasted into; a null key
            // stays null and concatenates as empty, which turns each pattern into '%%'.
            key = key?.Replace("'", "''");
            // Rows match when key occurs anywhere in name, namePinyin, phone, email or number.
            // GROUP BY merges rows that agree on all listed columns, so one person stored under
            // several departments comes back once. The CASE gives each row a letter for its best
            // match: exact name 'a', name prefix 'b', name substring 'c', then the same three
            // steps for namePinyin, phone, number and email; ties sort by namePinyin ignoring
            // case. For key 'li', 'Li' ranks before 'Lina', which ranks before 'Ali'.
            var sql = "select * from contact_member_table A   WHERE A.name LIKE '%" + key + "%'    OR A.namePinyin LIKE '%" + key + "%'  OR A.phone LIKE '%" + key + "%'        OR A.email LIKE '%" + key + "%'        OR A.number LIKE '%" + key + "%'       GROUP BY A.id, A.name , A.callUri, A.phone , A.clientType , A.avatar, A.email , A.number  ORDER BY CASE WHEN name LIKE '" + key + "'   THEN 'a'                 WHEN name LIKE '" + key + "%'  THEN 'b'                 WHEN name LIKE '%" + key + "%' THEN 'c'                 WHEN namePinyin LIKE  '" + key + "' THEN 'd'                WHEN namePinyin LIKE  '" + key + "%' THEN 'e'                WHEN namePinyin LIKE   '%" + key + "%' THEN 'f'                WHEN phone LIKE  '" + key + "'   THEN 'g'                WHEN phone LIKE  '" + key + "%'  THEN 'h'                WHEN phone LIKE  '%" + key + "%' THEN 'i'                WHEN number LIKE  '" + key + "' THEN 'i'                WHEN number LIKE  '" + key + "%' THEN 'j'                WHEN number LIKE  '%" + key + "%' THEN 'k'                WHEN email LIKE  '" + key + "'   THEN 'l'                WHEN email LIKE  '" + key + "%'  THEN 'm' " +
                        string.Format("               WHEN email LIKE  '%{0}%' THEN 'n'  END ASC,A.namePinyin COLLATE NOCASE ASC LIMIT {1} ,{2}", key, pageIndex, pageNum);

            // The full SQL, including the search text, is written to the info log on every call.
            log.Info("---DB--- GetContactPage4Search sql :  " + sql);
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();

                        SQLiteHelper mySqLite = new SQLiteHelper(cmd);

                        // The hide column is read but not grouped, so for merged rows SQLite takes
                        // its value from one of the rows that were merged.
                        DataTable userDt = mySqLite.ExecuteReader(sql);
                        foreach (DataRow dr in userDt.Rows)
                        {
                            if (dr.Table.Columns.Contains("id"))
                            {
                                list.Add(
                                    new ContactItemVo()
                                    {
                                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                        Name = (string)dr["name"],
                                        Phone = (string)dr["phone"],
                                        ClientType = (string)dr["clientType"],
                                        CallUri = (string)dr["callUri"],
                                        Avatar = (string)dr["avatar"],
                                        Hide = (string)dr["hide"],
                                        Email = (string)dr["email"],
                                        Number = (string)dr["number"],
                                        Uid = (string)dr["id"],
                                    });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the error is logged and whatever was added before it is returned, so
                // an empty list can mean either no match or an error.
                log.Error("---DB--- ERROR  GetContactPage4Search sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// Forgets the root and every per-department page counter, so the next Ex call starts the
        /// whole tree from page 0 and adds the root item again.
        /// </summary>
        private void initContactPageIndex()
        {
            mRootEntLoaded = false;
            mRootId = "";
            mDepPageIndexMap.Clear();
            mSoftEndPageIndexMap.Clear();
            mHardEndPageIndexMap.Clear();
            mPrevDepPageIndexMap.Clear();
            mPrevHardEndPageIndexMap.Clear();
            mPrevSoftEndPageIndexMap.Clear();
            mDepAddedList.Clear();
            mSoftEndAddedList.Clear();
            mHardEndAddedList.Clear();
        }

        /// <summary>
        /// 加载联系人主数据
        /// </summary>
        /// <param name="list"></param>
        private void addRootDepartment(List<ContactItemVo> list)
        {
            // Root departments are those whose pid is '0'. Each one is added as a root item and
            // overwrites mRootId, so with several roots the last row read becomes the id that
            // later pages are keyed on.
            string sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();

                        SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                        DataTable dt = sqliteHelper.ExecuteReader(sql);
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr.Table.Columns.Contains("id"))
                            {
                                mRootId = (string)dr["id"];
                                list.Add(
                                    new ContactItemVo()
                                    {
                                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOT_DEP,
                                        Name = (string)dr["name"],
                                    });
                            }
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; mRootId then keeps its earlier value unless a row was
                // read before the failure.
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }
            return;
        }

        /// <summary>
        /// Removes the newest page counter of each kind: the last id pushed onto each added-list is
        /// popped, and its entry is removed from the matching page map. The next
        /// GetContactMainListDataEx call for that id finds no counter and starts it again from page
        /// 0 with fresh previous markers. An id is pushed again each time it fills a page, so every
        /// copy of it leaves the list together with its map entry, and the next call reaches the
        /// department before it in all three lists. The previous-page maps are left unchanged.
        /// </summary>
        public void ClearCurContactPageResource()
        {
            if (mDepAddedList.Count > 0)
            {
                var key = mDepAddedList.Last();
                if (mDepPageIndexMap.ContainsKey(key))
                {
                    mDepPageIndexMap.Remove(key);
                }
                mDepAddedList.RemoveAll(k => k == key);
            }

            if (mSoftEndAddedList.Count > 0)
            {
                var key = mSoftEndAddedList.Last();
                if (mSoftEndPageIndexMap.ContainsKey(key))
                {
                    mSoftEndPageIndexMap.Remove(key);
                }
                mSoftEndAddedList.RemoveAll(k => k == key);
            }

            if (mHardEndAddedList.Count > 0)
            {
                var key = mHardEndAddedList.Last();
                if (mHardEndPageIndexMap.ContainsKey(key))
                {
                    mHardEndPageIndexMap.Remove(key);
                }
                mHardEndAddedList.RemoveAll(k => k == key);
            }
        }

        /// <summary>
        /// Returns the next chunk of one department's view: child departments, users (clientType
        /// '0') and other devices, in the order named by orderFirst. Offsets come from the
        /// per-department maps, not from pageIndex, which here only decides whether state is reset.
        /// Each call continues where the last call for the same id stopped, so the caller repeats
        /// the same dId to page further. An unknown orderFirst queries nothing and returns only the
        /// root item, if there is one.
        /// </summary>
        public List<ContactItemVo> GetContactMainListDataEx(string orderFirst, int dId = 0, int pageIndex = 0)
        {
            // dId 0 with pageIndex 0 starts a fresh browse, so all paging state is cleared first.
            if (pageIndex == 0 && dId == 0)
                initContactPageIndex();

            List<ContactItemVo> list = new List<ContactItemVo>();
            // The root item is added once per browse, ahead of everything else in the first
            // result; this also sets mRootId, which dId 0 is mapped to below.
            if (!mRootEntLoaded && dId == 0)
            {
                mRootEntLoaded = true;
                addRootDepartment(list);
            }

            // 请求id
            var queryId = (dId == 0 && !string.IsNullOrEmpty(mRootId)) ? int.Parse(mRootId) : dId;

            // dId 0 stands for the root once mRootId is known. int.Parse throws here if the stored
            // root id is not a number, and with no root at all the query runs for id 0. A
            // department seen for the first time gets current page 0 and previous page -1 for all
            // three sections; -1 differs from any page, so no section counts as finished. The id
            // is also pushed onto the three added-lists so that ClearCurContactPageResource can
            // remove it again.
            if (!mDepPageIndexMap.ContainsKey(queryId))
            {
                mDepPageIndexMap[queryId] = 0;
                mDepAddedList.Add(queryId);
                mSoftEndPageIndexMap[queryId] = 0;
                mSoftEndAddedList.Add(queryId);
                mHardEndPageIndexMap[queryId] = 0;
                mHardEndAddedList.Add(queryId);
                mPrevDepPageIndexMap[queryId] = -1;
                mPrevHardEndPageIndexMap[queryId] = -1;
                mPrevSoftEndPageIndexMap[queryId] = -1;
            }

            // The department name is fetched on every call and stored in mDepName, which the user
            // and device helpers copy into each item's DeptName.
            mDepName = getDepName_priv(queryId);
            switch (orderFirst)
            {
                // Each helper returns true either because it just added a full page of at least
                // 100 rows, or because its section was already finished and it skipped the query.
                // A later section whose counter is 0 has not begun, because a section is only
                // started in the call where the one before it finished. So a full page of
                // departments ends the call without touching users or devices; once departments
                // run out, the same call goes on to users and then to devices.
                case "DEP_USER_DEVICE":
                    // Example with mPageNum at 100 and 250 departments, 40 users and 130 devices:
                    // calls 1 and 2 return 100 departments each; call 3 gets 50 departments, 40
                    // users and the first 100 devices; call 4 skips the two finished sections and
                    // returns the last 30 devices; call 5 finds all three sections finished and
                    // returns an empty list.
                    if (getDepList(list, queryId, pageIndex) &&
                        (mSoftEndPageIndexMap[queryId] == mPrevSoftEndPageIndexMap[queryId] ||
                        mSoftEndPageIndexMap[queryId] == 0) &&
                        (mHardEndPageIndexMap[queryId] == mPrevHardEndPageIndexMap[queryId] ||
                        mHardEndPageIndexMap[queryId] == 0))
                        break;

                    // When users are already finished, getSoftEndList returns true without a
                    // query, and the call still goes on to devices unless devices have not begun
                    // or are finished too.
                    if (getSoftEndList(list, queryId, pageIndex) &&
                        (mHardEndPageIndexMap[queryId] == 0 ||
                        mHardEndPageIndexMap[queryId] == mPrevHardEndPageIndexMap[queryId]))
                        break;

                    // Last section in this order: whatever it returns, the call ends.
                    if (getHardEndList(list, queryId, pageIndex))
                        break;

                    break;
                // Same rules as above, with devices taking the place of users.
                case "DEP_DEVICE_USER":
                    if (getDepList(list, queryId, pageIndex) &&
                        (mSoftEndPageIndexMap[queryId] == mPrevSoftEndPageIndexMap[queryId] ||
                        mSoftEndPageIndexMap[queryId] == 0) &&
                        (mHardEndPageIndexMap[queryId] == mPrevHardEndPageIndexMap[queryId] ||
                        mHardEndPageIndexMap[queryId] == 0))
                        break;
                    if (getHardEndList(list, queryId, pageIndex) &&
                        (mSoftEndPageIndexMap[queryId] == mPrevSoftEndPageIndexMap[queryId] ||
                        mSoftEndPageIndexMap[queryId] == 0))
                        break;
                    if (getSoftEndList(list, queryId, pageIndex))
                        break;
                    break;
                // Users first, then devices, then child departments; the department counter now
                // plays the part of a later section.
                case "USER_DEVICE_DEP":
                    if (getSoftEndList(list, queryId, pageIndex) &&
                        (mHardEndPageIndexMap[queryId] == mPrevHardEndPageIndexMap[queryId] ||
                        mHardEndPageIndexMap[queryId] == 0) &&
                        (mDepPageIndexMap[queryId] == mPrevDepPageIndexMap[queryId] ||
                        mDepPageIndexMap[queryId] == 0))
                        break;

                    if (getHardEndList(list, queryId, pageIndex) &&
                        (mDepPageIndexMap[queryId] == mPrevDepPageIndexMap[queryId] ||
                        mDepPageIndexMap[queryId] == 0))
                        break;

                    if (getDepList(list, queryId, pageIndex))
                        break;

                    break;
            }

            // The list is empty when every section of this department is already finished.
            return list;
        }

        /// <summary>
        /// 加载联系人主数据
        /// </summary>
        /// <param name="dId"></param>
        /// <param name="pageIndex"></param>
        public List<ContactItemVo> GetContactMainListData(int dId = 0, int pageIndex = 0)
        {
            // Keeps no paging state: each call looks up the root id again and reads one member
            // page whose offset is pageIndex times 100.
            string rootId = string.Empty;
            List<ContactItemVo> list = new List<ContactItemVo>();
            // dId 0 means the root; its id is looked up on every call, but the root item itself is
            // only returned on the first page.
            if (dId == 0)
            {
                if (pageIndex == 0)
                {
                    string sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";

                    try
                    {
                        using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand())
                            {
                                cmd.Connection = conn;
                                conn.Open();

                                SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                                DataTable dt = sqliteHelper.ExecuteReader(sql);
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if (dr.Table.Columns.Contains("id"))
                                    {
                                        // With several pid '0' rows, the last one read becomes
                                        // rootId.
                                        rootId = (string)dr["id"];
                                        list.Add(
                                            new ContactItemVo()
                                            {
                                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_ROOT_DEP,
                                                Name = (string)dr["name"],
                                            });
                                    }
                                }
                                conn.Close();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                    }
                }
                else
                {
                    // Later root pages only need the id, so the root item is not added again.
                    string sql = "SELECT * FROM " + contactDepartmentTableName + " A WHERE A.pid='0'";

                    try
                    {
                        using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand())
                            {
                                cmd.Connection = conn;
                                conn.Open();
                                SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                                DataTable dt = sqliteHelper.ExecuteReader(sql);
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if (dr.Table.Columns.Contains("id"))
                                    {
                                        rootId = (string)dr["id"];
                                    }
                                }
                                conn.Close();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                    }
                }
            }

            // Child departments come only on page 0, all at once with no LIMIT, ahead of the
            // members.
            if (pageIndex == 0)
            {
                // For dId 0 this is the root id; when no root was found it falls back to '0',
                // which matches nothing because the pid '0' lookup above already came back empty.
                string id = rootId == string.Empty ? dId.ToString() : rootId;
                string sql = "SELECT * FROM " + contactDepartmentTableName + "  WHERE  pid='" + id + "' ORDER BY [order] ASC";
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Connection = conn;
                            conn.Open();
                            SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                            DataTable dt = sqliteHelper.ExecuteReader(sql);
                            foreach (DataRow dr in dt.Rows)
                            {
                                list.Add(
                                    new ContactItemVo()
                                    {
                                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_DEP,
                                        Name = (string)dr["name"],
                                        Did = (string)dr["id"],
                                    });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
                }
            }
            // A fixed member page size of 100, independent of mPageNum.
            int pageNum = 100;
            // 首次加载根节点或者指定的id节点为空
            if (dId == 0 && rootId == string.Empty)
            {
                // With no root department there is nothing to page, so the list is returned with
                // whatever was gathered, usually nothing.
                log.Info("---DB--- contactzip 0kb , did:0  rootId:null");
                return list;
            }


            // int.Parse sits outside any try block, so a root id that is not a number throws to
            // the caller.
            int qId = dId == 0 ? int.Parse(rootId) : dId;


            // 获得部门名称
            var sql1 = string.Format("SELECT name FROM {0} WHERE id = '{1}'", contactDepartmentTableName, qId);
            // The name query is by id, so it normally returns one row. Its name gets two spaces,
            // which TrimEnd with an empty char array removes again, because an empty array trims
            // white space. A missing department leaves the name empty.
            var deptName = string.Empty;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {

                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        DataTable dt = sh.ExecuteReader(sql1);
                        if (dt?.Rows.Count > 0)
                        {

                            foreach (DataRow dr in dt.Rows)
                            {
                                deptName += (string)dr["name"];
                                deptName += "  ";
                            }
                            deptName = deptName.TrimEnd(new char[] { });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql1 + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }

            // Members are paged by [order]: pageIndex 2 skips 200 rows and returns up to the next
            // 100. Users and devices are mixed here, unlike in the Ex helpers.
            var sql2 = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, pageIndex * pageNum, pageNum);


            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                        // A NULL in any column read below fails the string cast; the error is
                        // logged, and the members added before that row are kept.
                        DataTable dt = sqliteHelper.ExecuteReader(sql2);
                        foreach (DataRow dr in dt.Rows)
                        {
                            list.Add(
                                new ContactItemVo()
                                {
                                    Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                    Name = (string)dr["name"],
                                    Phone = (string)dr["phone"],
                                    ClientType = (string)dr["clientType"],
                                    CallUri = (string)dr["CallUri"],
                                    Avatar = (string)dr["avatar"],
                                    ConfNumber = (string)dr["ConfNumber"],
                                    Email = (string)dr["email"],
                                    DeptName = deptName,
                                    Number = (string)dr["number"],
                                    Position = (string)dr["position"],
                                    Uid = (string)dr["id"],
                                });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql2 + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 加载联系人软终端
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="qId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageNum"></param>
        private List<ContactItemVo> getSoftEndList(ref List<ContactItemVo> sourceList, int qId, int pageIndex, int pageNum)
        {
            // Overload that pages users by the given pageIndex and pageNum instead of the shared
            // maps. Results reach the caller only through sourceList; the return value is always
            // null.
            string sql = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType='0' ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, pageIndex * pageNum, pageNum);
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);

                        DataTable dt = sqliteHelper.ExecuteReader(sql);
                        foreach (DataRow dr in dt.Rows)
                        {
                            sourceList.Add(
                            new ContactItemVo()
                            {
                                Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                                Name = (string)dr["name"],
                                Phone = (string)dr["phone"],
                                ClientType = (string)dr["clientType"],
                                CallUri = (string)dr["CallUri"],
                                Avatar = (string)dr["avatar"],
                                ConfNumber = (string)dr["ConfNumber"],
                                Email = (string)dr["email"],
                                DeptName = mDepName,
                                Number = (string)dr["number"],
                                Position = (string)dr["position"],
                                Uid = (string)dr["id"],
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- ERROR  GetContactMainListData sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }
            return null;
        }

        //通用数据库访问类
        private void excuteSqlCommonAction(string sql, Action<DataTable> action)
        {
            // Runs one query on a fresh connection and hands the whole DataTable to action.
            // Anything thrown by the query or by action itself is logged and swallowed, so a
            // callback that fails midway leaves the rows it added before the failure, and the
            // caller carries on. A null action still runs the query.
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(mSQLiteConnString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        SQLiteHelper sqliteHelper = new SQLiteHelper(cmd);
                        action?.Invoke(sqliteHelper.ExecuteReader(sql));
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---DB--- ERROR  excuteSqlCommonAction sql : " + sql + "  msg : " + e.Message + " stacktrace : " + e.StackTrace);
            }
        }


        /// <summary>
        /// Appends the next page of child departments of id, using the current department page
        /// counter times mPageNum as the offset. The id must already have entries in the department
        /// maps, as GetContactMainListDataEx creates, or the indexer throws. Returns true when at
        /// least 100 rows were added, which advances the counter, or when the section was already
        /// finished; otherwise it marks the section finished.
        /// </summary>
        private bool getDepList(List<ContactItemVo> sourceList, int id, int pageIndex)
        {

            var inCnt = sourceList.Count;
            log.Debug(string.Format("getDepList enter   inCount : {0}", inCnt));

            // The SQL is built from the counter before the finished check, so it is built even
            // when it is not run.
            string sql = string.Format("SELECT * FROM {0}  WHERE  pid='{1}' ORDER BY [order] ASC LIMIT {2},{3}", contactDepartmentTableName, id, mDepPageIndexMap[id] * mPageNum, mPageNum);

            // Current equal to previous means an earlier call already got a short page; the query
            // is skipped and true is returned so the caller treats this section as passed.
            if (mDepPageIndexMap[id] == mPrevDepPageIndexMap[id])
            {
                log.Debug(string.Format("getDepList same index : {0}", id));
                return true;
            }

            excuteSqlCommonAction(sql, (DataTable dt) =>
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sourceList.Add(
                        new ContactItemVo()
                        {
                            Type = ContactItemVo.ContactItemType.ITEM_TYPE_DEP,
                            Name = (string)dr["name"],
                            Did = (string)dr["id"],
                        });
                }
            });



            // Only rows added by this call count, since inCnt excludes the root item and earlier
            // sections. With mPageNum at 100, 100 new rows mean the page was full and more may
            // follow, while 60 mean the end.
            bool ret = sourceList.Count - inCnt >= 100;
            if (ret)
            {
                log.Debug(string.Format("getDepList  ret : {0}", ret));
                mDepPageIndexMap[id]++;
                // Each advance pushes the id again, so the added-list can hold the same id several
                // times.
                mDepAddedList.Add(id);
            }
            else
            {
                // Setting previous to current marks the section finished; it is skipped from then
                // on until the counters are reset or removed.
                mPrevDepPageIndexMap[id] = mDepPageIndexMap[id];
            }

            log.Debug(string.Format("getDepList exit outCnt : {0}", sourceList.Count));

            return ret;
        }

        /// <summary>
        /// Same paging as getDepList, for the department's members whose clientType is '0', on the
        /// soft-end counters; each item also carries hide and callNum and the current department
        /// name.
        /// </summary>
        private bool getSoftEndList(List<ContactItemVo> sourceList, int qId, int pageIndex)
        {
            var inCnt = sourceList.Count;
            log.Debug(string.Format("getSoftEndList enter inCount:{0}", inCnt));

            string sql = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType='0' ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, mSoftEndPageIndexMap[qId] * mPageNum, mPageNum);
            if (mSoftEndPageIndexMap[qId] == mPrevSoftEndPageIndexMap[qId])
            {
                return true;
            }
            excuteSqlCommonAction(sql, (DataTable dt) =>
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sourceList.Add(
                    new ContactItemVo()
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
                        Uid = (string)dr["id"],
                    });
                }
            });

            // The same full-page test as in getDepList: at least 100 new rows advance the counter,
            // and fewer mark the user section finished.
            var ret = sourceList.Count - inCnt >= 100;
            if (ret)
            {
                mSoftEndPageIndexMap[qId]++;
                mSoftEndAddedList.Add(qId);
            }
            else
            {
                mPrevSoftEndPageIndexMap[qId] = mSoftEndPageIndexMap[qId];
            }

            log.Debug(string.Format("getSoftEndList exit outCnt:{0}", sourceList.Count));

            return ret;
        }

        /// <summary>
        /// Devices are the members whose clientType is not '0'; in SQL, a NULL clientType matches
        /// neither this query nor the user query. Paging and return rules match getDepList, on the
        /// hard-end counters.
        /// </summary>
        private bool getHardEndList(List<ContactItemVo> sourceList, int qId, int pageIndex)
        {
            var inCnt = sourceList.Count;
            log.Debug(string.Format("getHardEndList enter inCount:{0}", inCnt));

            string sql = string.Format("SELECT * FROM {0} WHERE departmentId='{1}' AND clientType!='0'  ORDER BY  [order] ASC LIMIT {2},{3}", contactMemberTableName, qId, mHardEndPageIndexMap[qId] * mPageNum, mPageNum);

            if (mHardEndPageIndexMap[qId] == mPrevHardEndPageIndexMap[qId])
            {
                log.Debug("getHardEndList same page index return");
                return true;
            }

            excuteSqlCommonAction(sql, (DataTable dt) =>
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sourceList.Add(
                    new ContactItemVo()
                    {
                        Type = ContactItemVo.ContactItemType.ITEM_TYPE_USER,
                        Name = (string)dr["name"],
                        Phone = (string)dr["phone"],
                        ClientType = (string)dr["clientType"],
                        CallUri = (string)dr["CallUri"],
                        Avatar = (string)dr["avatar"],
                        ConfNumber = (string)dr["ConfNumber"],
                        Email = (string)dr["email"],
                        DeptName = mDepName,
                        Number = (string)dr["number"],
                        Position = (string)dr["position"],
                        Uid = (string)dr["id"],
                    });
                }
            });

            if (sourceList.Count - inCnt >= 100)
            {
                log.Debug(string.Format("getHardEndList ret:{0}", true));
                mHardEndPageIndexMap[qId]++;
                mHardEndAddedList.Add(qId);
            }
            else
            {
                log.Debug(string.Format("getHardEndList ret:{0}", false));
                mPrevHardEndPageIndexMap[qId] = mHardEndPageIndexMap[qId];
            }

            log.Debug(string.Format("getDegetHardEndListpList exit outCnt:{0}", sourceList.Count));

            // Recomputes the same test as above from the list count, so the result agrees with the
            // branch taken.
            return sourceList.Count - inCnt >= 100;
        }

        /// <summary>
        /// Returns the department's name, or an empty string when no row matches or the query
        /// fails; the two-space suffix is removed again by TrimEnd with an empty char array.
        /// </summary>
        private string getDepName_priv(int qId)
        {
            string sql = string.Format("SELECT name FROM {0} WHERE id = '{1}'", contactDepartmentTableName, qId);
            var deptName = string.Empty;

            excuteSqlCommonAction(sql, (DataTable dt) =>
            {
                if (dt?.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        deptName += (string)dr["name"];
                        deptName += "  ";
                    }
                    deptName = deptName.TrimEnd(new char[] { });
                }
            });


            return deptName;
        }


    }
}
