/*
 * Wraps a SQLiteCommand supplied by the caller to check for, create and drop tables, run raw
 * statements, load results into a DataTable, and insert rows built from a name-value dictionary.
 * Every method rewrites the same command's CommandText and parameters, so calls share that one
 * command and cannot overlap. Also declares the Win32 GlobalMemoryStatusEx import and its
 * MEMORYSTATUSEX buffer, whose ToString reports memory in megabytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;

namespace VellaLix.Module.DataCenter
{
    public enum ColType
    {
        Text,
        Integer
    }

    /// <summary>
    /// ColDataType defaults to Text, and PrimaryKey stays false unless it is set explicitly.
    /// </summary>
    public class SQLiteColumn
    {
        public string ColumnName;
        public bool PrimaryKey;
        public ColType ColDataType = ColType.Text;

        public SQLiteColumn() { }

        public SQLiteColumn(string columnName, ColType colType = ColType.Text)
        {
            ColumnName = columnName;
            ColDataType = colType;
        }
    }

    public class SQLiteTable
    {
        public string TableName;
        public List<SQLiteColumn> Columns = new List<SQLiteColumn>();

        public SQLiteTable(string name)
        {
            TableName = name;
        }
    }

    /// <summary>
    /// 在调用方打开的连接(SQLiteCommand.Connection)上执行语句
    /// </summary>
    public class SQLiteHelper
    {
        /// <summary>
        /// Never disposed here; its connection belongs to whoever passed it in.
        /// </summary>
        private readonly SQLiteCommand cmd;

        public SQLiteHelper(SQLiteCommand command)
        {
            cmd = command;
        }

        public bool IsTableExist(string tableName)
        {
            // Counts sqlite_master rows of type table with the bound name, so a result of 0 means
            // the table is absent.
            cmd.CommandText = "select count(*) from sqlite_master where type='table' and name=@name";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@name", tableName);
            bool exist = Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            // Clearing again afterwards leaves no @name parameter on the shared command for the
            // next caller.
            cmd.Parameters.Clear();
            return exist;
        }

        public void CreateTable(SQLiteTable table)
        {
            // For columns id (Integer, PrimaryKey) and name (Text), this builds "id integer
            // primary key, name text".
            string cols = string.Join(", ", table.Columns.Select(c => c.ColumnName + (c.ColDataType == ColType.Integer ? " integer" : " text") + (c.PrimaryKey ? " primary key" : "")));
            Execute("create table if not exists " + table.TableName + " (" + cols + ")");
        }

        public void DropTable(string tableName)
        {
            Execute("drop table if exists " + tableName);
        }

        public void Execute(string sql)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Loads the whole result set into memory. The using block closes the reader before
        /// returning so the command can be reused.
        /// </summary>
        public DataTable ExecuteReader(string sql)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            DataTable dt = new DataTable();
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        public void Insert(string tableName, Dictionary<string, object> values)
        {
            cmd.Parameters.Clear();
            List<string> names = new List<string>();
            int i = 0;
            foreach (KeyValuePair<string, object> kv in values)
            {
                // A key already starting with '[' is taken as quoted. Any other key is wrapped, so
                // "age" becomes "[age]".
                names.Add(kv.Key.StartsWith("[") ? kv.Key : "[" + kv.Key + "]");
                cmd.Parameters.AddWithValue("@v" + i++, kv.Value ?? DBNull.Value);
            }
            // For keys name and age this gives "insert into T ([name],[age]) values (@v0,@v1)",
            // with a null value bound as DBNull.
            cmd.CommandText = "insert into " + tableName + " (" + string.Join(",", names) + ") values (" + string.Join(",", names.Select((n, k) => "@v" + k)) + ")";
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
        }
    }

    public static class User32
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;

            public override string ToString()
            {
                // Shifting right by 20 turns bytes into megabytes, so 8589934592 bytes shows as
                // 8192 MB.
                return string.Format("load {0}%, physical {1}/{2} MB, virtual {3}/{4} MB", dwMemoryLoad,
                    ullAvailPhys >> 20, ullTotalPhys >> 20, ullAvailVirtual >> 20, ullTotalVirtual >> 20);
            }
        }

        /// <summary>
        /// The Win32 function expects dwLength to hold the structure's byte size before the call.
        /// [In, Out] copies the filled fields back into the same object.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);
    }
}
