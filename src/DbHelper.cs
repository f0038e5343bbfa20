/*
 * Stores plain objects and dictionaries in one SQLite file and creates the schema on demand. Every
 * public method takes the shared lock, opens a fresh connection, adds any missing table or column,
 * and then runs SQL in which every value travels as a numbered parameter. Save keys rows by an
 * integer id, MergeInto upserts dictionaries matched by a key plus a fixed scope, Execute deletes
 * by scope, and Search and LastSession read rows back into objects through Map. ToDb and FromDb
 * flatten bools, dates, enums and objects on write and rebuild them on read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

namespace Obsalin
{
    /// <summary>
    /// Table name and key column for Save; MergeInto falls back to Key as its match column.
    /// </summary>
    public class DbFields
    {
        public string Table { get; }
        public string Key { get; }

        public DbFields(string table, string key)
        {
            this.Table = table;
            this.Key = key;
        }
    }

    public class DbParam
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public DbParam(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }
    }

    /// <summary>
    /// In Execute and MergeInto, Text is a table name rather than SQL, and each Param is a
    /// column=value condition that scopes the rows.
    /// </summary>
    public class DbCommand
    {
        public string Text { get; set; }
        public DbParam[] Params { get; set; }

        public DbCommand(string text, params DbParam[] ps)
        {
            this.Text = text;
            this.Params = ps ?? new DbParam[0];
        }
    }

    /// <summary>
    /// Raw SQL for Search, with named parameters.
    /// </summary>
    public class DbQuery
    {
        public string Text { get; set; }
        public DbParam[] Params { get; set; }

        public DbQuery(string text, params DbParam[] ps)
        {
            this.Text = text;
            this.Params = ps ?? new DbParam[0];
        }
    }

    public class DbList
    {
        public int ListId { get; set; }
        public int FolderId { get; set; }
        public string Username { get; set; }
        public string ScrapeBy { get; set; }
        public int CountStored { get; set; }
    }

    public static class DbHelper
    {
        public const string ListsTable = "Lists";

        /// <summary>
        /// Every public method takes this one lock, so at most one connection opened here is in use
        /// at a time.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Example: a row with Id 0 gets any missing columns added, is inserted, and then has Id
        /// set to the new rowid. A row with Id 7 is updated, and if no row 7 exists it is inserted
        /// with Id 7 kept.
        /// </summary>
        public static int Save(DbFields fields, object row)
        {
            var props = Props(row.GetType());
            // Throws when the type has no readable, writable property with the key's name.
            var key = props.First(p => p.Name == fields.Key);
            var values = props.Where(p => p != key).ToDictionary(p => p.Name, p => p.GetValue(row));
            // A null key counts as 0, which means a new row.
            int id = Convert.ToInt32(key.GetValue(row) ?? 0);
            lock (Sync)
            {
                using (var c = Open())
                {
                    EnsureTable(c, fields.Table, fields.Key, true, values.Keys);
                    if (id > 0)
                    {
                        var vals = new List<object>();
                        // Every non-key property is written, so an update overwrites all columns,
                        // nulls included.
                        string set = string.Join(", ", values.Select(v => Q(v.Key) + " = " + P(vals, v.Value)));
                        string sql = "UPDATE " + Q(fields.Table) + " SET " + set + Where(new Dictionary<string, object> { [fields.Key] = id }, vals);
                        if (Run(c, sql, vals) > 0)
                            return id;
                        // Nothing matched the id, so the insert below keeps this id instead of
                        // taking a new one.
                        values[fields.Key] = id;
                    }
                    Insert(c, fields.Table, values);
                    if (id <= 0)
                    {
                        // This runs on the same connection, so it gives the rowid of the insert
                        // just done.
                        id = Convert.ToInt32(Scalar(c, "SELECT last_insert_rowid()"));
                        // ChangeType lets the key be any numeric type, such as long.
                        key.SetValue(row, Convert.ChangeType(id, key.PropertyType));
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Returns the newest session, by highest key, for the code and account, or null when there
        /// is none or the table lacks those columns.
        /// </summary>
        public static AppSessionDb LastSession(string code, string accountId)
        {
            var f = RepositorySession.Fields;
            lock (Sync)
            {
                using (var c = Open())
                {
                    var have = Columns(c, f.Table);
                    // Checking the columns first keeps a fresh database, where the table or
                    // columns don't exist yet, from throwing.
                    if (!have.Contains("Code") || !have.Contains("AccountId"))
                        return null;
                    var vals = new List<object>();
                    string sql = "SELECT * FROM " + Q(f.Table) + Where(new Dictionary<string, object> { ["Code"] = code, ["AccountId"] = accountId }, vals) + " ORDER BY " + Q(f.Key) + " DESC LIMIT 1";
                    using (var cmd = Command(c, sql, vals))
                    using (var r = cmd.ExecuteReader())
                        return r.Read() ? Map<AppSessionDb>(r) : null;
                }
            }
        }

        /// <summary>
        /// Deletes the rows of table cmd.Text that match every param. It does nothing when the
        /// table is missing or lacks a param's column; with no params the WHERE clause is empty, so
        /// every row is deleted.
        /// </summary>
        public static void Execute(DbCommand cmd)
        {
            var scope = Scope(cmd);
            lock (Sync)
            {
                using (var c = Open())
                {
                    // Columns compares case-insensitively, so a param named code matches column
                    // Code.
                    var have = Columns(c, cmd.Text);
                    if (have.Count == 0 || scope.Keys.Any(k => !have.Contains(k)))
                        return;
                    var vals = new List<object>();
                    Run(c, "DELETE FROM " + Q(cmd.Text) + Where(scope, vals), vals);
                }
            }
        }

        public static void MergeInto(DbCommand cmd, DbFields fields, IEnumerable<Dictionary<string, object>> rows, string keyField, Func<Dictionary<string, object>, object, Dictionary<string, object>, bool> predicate)
        {
            if (rows == null)
                return;
            // When no keyField is given, the DbFields key is the match column.
            keyField = keyField ?? fields?.Key;
            lock (Sync)
            {
                using (var c = Open())
                using (var t = c.BeginTransaction())
                {
                    foreach (var source in rows.ToList())
                    {
                        // Rows without the key, or with a null key, are skipped.
                        if (source == null || !source.TryGetValue(keyField, out object key) || key == null)
                            continue;
                        var row = new Dictionary<string, object>(source);
                        // Scope values overwrite the same keys from the source, so every merged
                        // row carries the scope; the match is the scope plus the key.
                        var match = Scope(cmd);
                        foreach (var p in match)
                            row[p.Key] = p.Value;
                        match[keyField] = key;
                        // This runs per row, so a later row can add columns that earlier rows
                        // lacked; a new table gets the key column without a primary-key
                        // constraint.
                        EnsureTable(c, cmd.Text, keyField, false, row.Keys);
                        var vals = new List<object>();
                        Dictionary<string, object> old = null;
                        // Only the first matching row is read, and NULLs become null so the
                        // predicate sees them plainly.
                        using (var read = Command(c, "SELECT * FROM " + Q(cmd.Text) + Where(match, vals) + " LIMIT 1", vals))
                        using (var r = read.ExecuteReader())
                            if (r.Read())
                                old = Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, i => r.IsDBNull(i) ? null : r.GetValue(i));
                        // The predicate gets the stored row (null if the row is new), the DbFields
                        // and the merged row; returning false skips the row.
                        if (predicate != null && !predicate(old, fields, row))
                            continue;
                        if (old == null)
                        {
                            Insert(c, cmd.Text, row);
                            continue;
                        }
                        vals = new List<object>();
                        // Only the columns present in the incoming row are updated; other columns
                        // keep their stored values.
                        string set = string.Join(", ", row.Select(v => Q(v.Key) + " = " + P(vals, v.Value)));
                        Run(c, "UPDATE " + Q(cmd.Text) + " SET " + set + Where(match, vals), vals);
                    }
                    // All rows commit together. An exception before this line leaves the
                    // transaction uncommitted, and disposing it rolls the whole batch back.
                    t.Commit();
                }
            }
        }

        public static List<DbList> Search(DbQuery q)
        {
            var list = new List<DbList>();
            lock (Sync)
            {
                using (var c = Open())
                {
                    // Makes sure Lists exists with DbList's columns, so a query over it works on a
                    // new database.
                    EnsureTable(c, ListsTable, "ListId", false, Props(typeof(DbList)).Select(p => p.Name));
                    using (var cmd = new SqliteCommand(q.Text, c))
                    {
                        foreach (var p in q.Params)
                            cmd.Parameters.AddWithValue(p.Name.StartsWith("@") || p.Name.StartsWith(":") || p.Name.StartsWith("$") ? p.Name : "@" + p.Name, ToDb(p.Value));
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                                list.Add(Map<DbList>(r));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// ListId is inserted as the item holds it; the table is created without autoincrement, so
        /// the caller supplies the id.
        /// </summary>
        public static void AddToList(DbList item)
        {
            var values = Props(typeof(DbList)).ToDictionary(p => p.Name, p => p.GetValue(item));
            lock (Sync)
            {
                using (var c = Open())
                {
                    EnsureTable(c, ListsTable, "ListId", false, values.Keys);
                    Insert(c, ListsTable, values);
                }
            }
        }

        private static SqliteConnection Open()
        {
            // Creates the folder so the first connection can create the file.
            Directory.CreateDirectory(Path.GetDirectoryName(App.PathDatabase));
            var c = new SqliteConnection("Data Source=" + App.PathDatabase);
            c.Open();
            return c;
        }

        private static List<PropertyInfo> Props(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
        }

        private static Dictionary<string, object> Scope(DbCommand cmd)
        {
            var scope = new Dictionary<string, object>();
            foreach (var p in cmd.Params)
                scope[p.Name.TrimStart('@')] = p.Value;
            return scope;
        }

        private static string Q(string name)
        {
            // Quotes an identifier and doubles any inner quotes, so my"col becomes "my""col".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string P(List<object> vals, object value)
        {
            vals.Add(value);
            // Example: with two values already held, the next value gets @p2; Command binds the
            // values back by the same index.
            return "@p" + (vals.Count - 1);
        }

        private static string Where(Dictionary<string, object> match, List<object> vals)
        {
            if (match.Count == 0)
                return "";
            // IS is used instead of = so that a null value matches NULL columns. Example: {Code:
            // "x"} adds @p0 and gives WHERE "Code" IS @p0.
            return " WHERE " + string.Join(" AND ", match.Select(m => Q(m.Key) + " IS " + P(vals, m.Value)));
        }

        private static SqliteCommand Command(SqliteConnection c, string sql, List<object> vals)
        {
            var cmd = new SqliteCommand(sql, c);
            for (int i = 0; i < vals.Count; i++)
                cmd.Parameters.AddWithValue("@p" + i, ToDb(vals[i]));
            return cmd;
        }

        private static int Run(SqliteConnection c, string sql, List<object> vals)
        {
            using (var cmd = Command(c, sql, vals))
                return cmd.ExecuteNonQuery();
        }

        private static object Scalar(SqliteConnection c, string sql)
        {
            using (var cmd = new SqliteCommand(sql, c))
                return cmd.ExecuteScalar();
        }

        private static void Insert(SqliteConnection c, string table, Dictionary<string, object> row)
        {
            var vals = new List<object>();
            string cols = string.Join(", ", row.Keys.Select(Q));
            string ps = string.Join(", ", row.Values.Select(v => P(vals, v)));
            Run(c, "INSERT INTO " + Q(table) + " (" + cols + ") VALUES (" + ps + ")", vals);
        }

        private static HashSet<string> Columns(SqliteConnection c, string table)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Column 1 of table_info is the column name. A missing table gives no rows, so an
            // empty set means the table does not exist.
            using (var cmd = new SqliteCommand("PRAGMA table_info(" + Q(table) + ")", c))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    set.Add(r.GetString(1));
            return set;
        }

        /// <summary>
        /// When the table is absent it is created with only the key column; each missing column is
        /// then added without a declared type, so any kind of value fits.
        /// </summary>
        private static void EnsureTable(SqliteConnection c, string table, string key, bool autoId, IEnumerable<string> columns)
        {
            var have = Columns(c, table);
            if (have.Count == 0)
            {
                Run(c, "CREATE TABLE " + Q(table) + " (" + Q(key) + (autoId ? " INTEGER PRIMARY KEY AUTOINCREMENT" : "") + ")", new List<object>());
                have.Add(key);
            }
            foreach (string col in columns)
                if (have.Add(col))
                    Run(c, "ALTER TABLE " + Q(table) + " ADD COLUMN " + Q(col), new List<object>());
        }

        /// <summary>
        /// Example: true becomes 1, a DateTime becomes its round-trip "o" text, an enum becomes its
        /// number, and a list becomes JSON text; strings, decimals and primitives pass through
        /// unchanged.
        /// </summary>
        private static object ToDb(object v)
        {
            if (v == null)
                return DBNull.Value;
            if (v is bool b)
                return b ? 1 : 0;
            if (v is DateTime d)
                return d.ToString("o", CultureInfo.InvariantCulture);
            if (v is Enum)
                return Convert.ToInt64(v);
            if (v is string || v is decimal || v.GetType().IsPrimitive)
                return v;
            return JsonConvert.SerializeObject(v);
        }

        private static object FromDb(object v, Type t)
        {
            // A NULL column gives the type's default, so 0 or false for value types.
            if (v == null || v is DBNull)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u == typeof(string))
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            // Dates stored as text are parsed back with the invariant culture and their kind kept.
            if (u == typeof(DateTime))
                return v is DateTime ? v : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (u.IsEnum)
                return Enum.ToObject(u, Convert.ToInt64(v));
            if (u.IsPrimitive || u == typeof(decimal))
                return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
            // Anything else was stored as JSON by ToDb and is deserialized to the property type.
            return JsonConvert.DeserializeObject(Convert.ToString(v, CultureInfo.InvariantCulture), t);
        }

        private static T Map<T>(IDataRecord r) where T : new()
        {
            var item = new T();
            for (int i = 0; i < r.FieldCount; i++)
            {
                // Columns are matched to properties case-insensitively, and columns with no
                // writable property are ignored.
                var p = typeof(T).GetProperty(r.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null && p.CanWrite)
                    p.SetValue(item, FromDb(r.GetValue(i), p.PropertyType));
            }
            return item;
        }
    }
}
