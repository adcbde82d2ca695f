// Stand-in for Android.Database and Android.Database.Sqlite: SQLiteOpenHelper and SQLiteDatabase
// handing on to Microsoft.Data.Sqlite, selection arguments bound as parameters, and a cursor over
// the rows a query read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }

    public class ContentObserver : Java.Lang.Object { }

    // The rows a query read, held in memory, so the cursor outlives the database call.
    public class RowsCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;

        public RowsCursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public bool MoveToNext() { position++; return position < rows.Count; }
        public int GetColumnIndex(string columnName) { return Array.FindIndex(columns, c => string.Equals(c, columnName, StringComparison.OrdinalIgnoreCase)); }
        public int GetInt(int columnIndex) { return (int)GetLong(columnIndex); }
        public long GetLong(int columnIndex) { var value = rows[position][columnIndex]; return value is DBNull ? 0 : Convert.ToInt64(value); }
        public string GetString(int columnIndex) { var value = rows[position][columnIndex]; return value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
        /// <summary>
        /// Close does nothing, so the rows stay readable after it, whereas Android throws on any
        /// read from a closed cursor.
        /// </summary>
        public void Close() { }
        public new void Dispose() { Close(); }
    }
}

namespace Android.Database.Sqlite
{
    public class SQLiteException : Exception
    {
        public SQLiteException(string message, Exception inner) : base(message, inner) { }
    }

    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        readonly Context context;
        readonly string name;
        readonly int version;
        SQLiteDatabase database;

        protected SQLiteOpenHelper(Context context, string name, object factory, int version)
        {
            this.context = context;
            this.name = name;
            this.version = version;
        }

        public SQLiteDatabase ReadableDatabase => WritableDatabase;

        public SQLiteDatabase WritableDatabase
        {
            get
            {
                lock (this)
                {
                    if (database == null)
                    {
                        var path = context.GetDatabasePath(name).Path;
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        var opened = new SQLiteDatabase(path);
                        var current = (int)opened.ScalarLong("PRAGMA user_version");
                        if (current != version)
                        {
                            opened.InTransaction(() =>
                            {
                                // Unlike Android, no OnConfigure or OnOpen hook runs. A newer file
                                // version throws here directly, where Android calls an overridable
                                // OnDowngrade that throws by default.
                                if (current == 0) OnCreate(opened);
                                else if (current < version) OnUpgrade(opened, current, version);
                                else throw new SQLiteException("Can't downgrade database from version " + current + " to " + version, null);
                                opened.ExecSQL("PRAGMA user_version = " + version);
                            });
                        }
                        database = opened;
                    }
                    return database;
                }
            }
        }

        public abstract void OnCreate(SQLiteDatabase db);
        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);
    }

    // One connection; calls from several threads take turns, as Android's database does.
    public class SQLiteDatabase : Java.Lang.Object
    {
        readonly SqliteConnection connection;
        SqliteTransaction transaction;

        internal SQLiteDatabase(string path)
        {
            // Foreign keys are not enforced unless asked for, as on Android.
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, ForeignKeys = false }.ToString());
            connection.Open();
            // Android opens app databases in WAL mode with NORMAL sync.
            Execute("PRAGMA journal_mode = WAL", null, c => c.ExecuteNonQuery());
            Execute("PRAGMA synchronous = NORMAL", null, c => c.ExecuteNonQuery());
        }

        internal void InTransaction(Action action)
        {
            lock (this)
            {
                transaction = connection.BeginTransaction();
                try { action(); transaction.Commit(); }
                catch { transaction.Rollback(); throw; }
                finally { transaction = null; }
            }
        }

        internal long ScalarLong(string sql) { return Execute(sql, null, c => Convert.ToInt64(c.ExecuteScalar())); }

        T Execute<T>(string sql, object[] args, Func<SqliteCommand, T> run)
        {
            lock (this)
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = BindPlaceholders(sql);
                    for (int i = 0; args != null && i < args.Length; i++)
                        command.Parameters.AddWithValue("$p" + (i + 1), args[i] ?? DBNull.Value);
                    try { return run(command); }
                    catch (SqliteException exception) { throw new SQLiteException(exception.Message, exception); }
                }
            }
        }

        // Turns each ? outside quotes into a numbered parameter, as Android binds them in order.
        static string BindPlaceholders(string sql)
        {
            var result = new StringBuilder();
            char quote = '\0';
            int n = 0;
            foreach (var c in sql)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"' || c == '[') quote = c == '[' ? ']' : c;
                else if (c == '?') { result.Append("$p" + ++n); continue; }
                result.Append(c);
            }
            return result.ToString();
        }

        ICursor Read(string sql, object[] args)
        {
            return Execute(sql, args, command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    return (ICursor)new RowsCursor(columns, rows);
                }
            });
        }

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy)
        {
            var sql = new StringBuilder("SELECT ");
            sql.Append(columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns));
            sql.Append(" FROM ").Append(table);
            if (!string.IsNullOrEmpty(selection)) sql.Append(" WHERE ").Append(selection);
            if (!string.IsNullOrEmpty(groupBy)) sql.Append(" GROUP BY ").Append(groupBy);
            if (!string.IsNullOrEmpty(having)) sql.Append(" HAVING ").Append(having);
            if (!string.IsNullOrEmpty(orderBy)) sql.Append(" ORDER BY ").Append(orderBy);
            return Read(sql.ToString(), selectionArgs);
        }

        public ICursor RawQuery(string sql, string[] selectionArgs) { return Read(sql, selectionArgs); }

        public void ExecSQL(string sql) { Execute(sql, null, c => c.ExecuteNonQuery()); }

        public long InsertOrThrow(string table, string nullColumnHack, ContentValues values)
        {
            var pairs = values.Values.ToList();
            var sql = pairs.Count == 0
                ? $"INSERT INTO {table} ({nullColumnHack}) VALUES (NULL)"
                : $"INSERT INTO {table} ({string.Join(", ", pairs.Select(p => p.Key))}) VALUES ({string.Join(", ", pairs.Select(p => "?"))})";
            return Execute(sql, pairs.Select(p => p.Value).ToArray(), c =>
            {
                c.ExecuteNonQuery();
                c.CommandText = "SELECT last_insert_rowid()";
                c.Parameters.Clear();
                return Convert.ToInt64(c.ExecuteScalar());
            });
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            var pairs = values.Values.ToList();
            // With no values this builds an UPDATE with an empty SET, which fails as an SQL error.
            // Android throws IllegalArgumentException for empty values before running anything.
            var sql = $"UPDATE {table} SET {string.Join(", ", pairs.Select(p => p.Key + " = ?"))}" +
                (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            var args = pairs.Select(p => p.Value).Concat(whereArgs ?? new string[0]).ToArray();
            return Execute(sql, args, c => c.ExecuteNonQuery());
        }

        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            var sql = $"DELETE FROM {table}" + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            return Execute(sql, whereArgs, c => c.ExecuteNonQuery());
        }
    }
}
