// Stand-in for the SimpleSQL asset's SQLiteConnection_WithSystemData: a sqlite-net connection whose Query
// without a row type returns the rows as a System.Data.DataTable.
using System;
using System.Data;
using SQLite;
using SQLitePCL;

namespace SimpleSQL
{
    public class SQLiteConnection_WithSystemData : SQLiteConnection
    {
        private static readonly IntPtr Transient = new IntPtr(-1);

        public SQLiteConnection_WithSystemData(string databasePath) : base(databasePath)
        {
        }

        public DataTable Query(string query, params object[] args)
        {
            sqlite3_stmt stmt = SQLite3.Prepare2(Handle, query);
            try
            {
                for (int i = 0; args != null && i < args.Length; i++)
                {
                    Bind(stmt, i + 1, args[i]);
                }
                DataTable table = new DataTable();
                int columns = SQLite3.ColumnCount(stmt);
                for (int c = 0; c < columns; c++)
                {
                    string columnName = SQLite3.ColumnName16(stmt, c);
                    while (table.Columns.Contains(columnName)) columnName += "_" + c;
                    table.Columns.Add(columnName, typeof(object));
                }
                while (true)
                {
                    SQLite3.Result r = SQLite3.Step(stmt);
                    if (r == SQLite3.Result.Done) break;
                    if (r != SQLite3.Result.Row) throw SQLiteException.New(r, SQLite3.GetErrmsg(Handle));
                    object[] values = new object[columns];
                    for (int c = 0; c < columns; c++)
                    {
                        values[c] = ReadColumn(stmt, c);
                    }
                    table.Rows.Add(values);
                }
                return table;
            }
            finally
            {
                SQLite3.Finalize(stmt);
            }
        }

        private static object ReadColumn(sqlite3_stmt stmt, int c)
        {
            switch (SQLite3.ColumnType(stmt, c))
            {
                case SQLite3.ColType.Integer: return SQLite3.ColumnInt64(stmt, c);
                case SQLite3.ColType.Float: return SQLite3.ColumnDouble(stmt, c);
                case SQLite3.ColType.Text: return SQLite3.ColumnString(stmt, c);
                case SQLite3.ColType.Blob: return SQLite3.ColumnByteArray(stmt, c);
                default: return DBNull.Value;
            }
        }

        private static void Bind(sqlite3_stmt stmt, int index, object value)
        {
            switch (value)
            {
                case null:
                    SQLite3.BindNull(stmt, index);
                    break;
                case bool b:
                    SQLite3.BindInt(stmt, index, b ? 1 : 0);
                    break;
                case int or short or byte or sbyte or ushort:
                    SQLite3.BindInt(stmt, index, Convert.ToInt32(value));
                    break;
                case long or uint or ulong:
                    SQLite3.BindInt64(stmt, index, Convert.ToInt64(value));
                    break;
                case float or double or decimal:
                    SQLite3.BindDouble(stmt, index, Convert.ToDouble(value));
                    break;
                case byte[] bytes:
                    SQLite3.BindBlob(stmt, index, bytes, bytes.Length, Transient);
                    break;
                case DateTime dt:
                    SQLite3.BindInt64(stmt, index, dt.Ticks);
                    break;
                case Enum e:
                    SQLite3.BindInt(stmt, index, Convert.ToInt32(e));
                    break;
                default:
                    SQLite3.BindText(stmt, index, value.ToString(), -1, Transient);
                    break;
            }
        }
    }
}
