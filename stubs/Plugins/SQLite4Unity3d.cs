// Library replacement: SQLite4Unity3d (the project's sqlite-net fork) as a small ORM with the fork's mapping rules over sqlite-net-pcl (namespace SQLite).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags { ReadOnly = 1, ReadWrite = 2, Create = 4 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
        public TableAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Property)] public class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class AutoIncrementAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class IgnoreAttribute : Attribute { }

    /// <summary>Result codes of the SQLite C API (named by src/SQLite4Unity3d/SQLiteException.cs).</summary>
    public static class SQLite3
    {
        public enum Result { OK = 0, Error = 1, Busy = 5, Locked = 6, ReadOnly = 8, CannotOpen = 14, Constraint = 19, Misuse = 21, Row = 100, Done = 101 }
    }

    /// <summary>
    /// Fork rules: table name from [Table] or the class name; every property with a public getter or setter that can be written
    /// (private setters too) and has no [Ignore] is a column; get-only properties are skipped.
    /// </summary>
    public class TableMapping
    {
        static readonly Dictionary<Type, TableMapping> _cache = new Dictionary<Type, TableMapping>();

        public Type MappedType { get; private set; }
        public string TableName { get; private set; }
        public Column[] Columns { get; private set; }
        public Column PK { get; private set; }

        public TableMapping(Type type)
        {
            MappedType = type;
            var table = type.GetCustomAttribute<TableAttribute>(true);
            TableName = table != null ? table.Name : type.Name;
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(IgnoreAttribute), true))
                // an inherited private setter is only reachable through the declaring type
                .Select(p => p.DeclaringType.GetProperty(p.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Where(p => p.CanWrite)
                .Select(p => new Column(p)).ToArray();
            PK = Columns.FirstOrDefault(c => c.IsPK);
        }

        public static TableMapping Get(Type type)
        {
            lock (_cache)
            {
                TableMapping map;
                if (!_cache.TryGetValue(type, out map))
                    _cache[type] = map = new TableMapping(type);
                return map;
            }
        }

        public Column FindColumn(string name)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public class Column
        {
            readonly PropertyInfo _prop;

            public string Name { get; private set; }
            public Type ColumnType { get; private set; }
            public bool IsPK { get; private set; }
            public bool IsAutoInc { get; private set; }
            public bool IsNullable { get { return !IsPK; } }

            public Column(PropertyInfo prop)
            {
                _prop = prop;
                Name = prop.Name;
                ColumnType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                IsPK = prop.IsDefined(typeof(PrimaryKeyAttribute), true);
                IsAutoInc = prop.IsDefined(typeof(AutoIncrementAttribute), true);
            }

            public object GetValue(object obj) { return _prop.GetValue(obj, null); }
            public void SetValue(object obj, object value) { _prop.SetValue(obj, value, null); }

            /// <summary>
            /// A Guid or any other type not listed throws here, whereas sqlite-net stores a Guid as
            /// varchar(36).
            /// </summary>
            public string SqlDecl()
            {
                var t = ColumnType;
                string sqlType;
                if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong) || t == typeof(DateTime)) sqlType = "bigint";   // DateTime as ticks, as sqlite-net binds it
                else if (t.IsEnum || t == typeof(bool) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int)) sqlType = "integer";
                else if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) sqlType = "float";
                else if (t == typeof(string)) sqlType = "varchar";
                else if (t == typeof(byte[])) sqlType = "blob";
                else throw new NotSupportedException("Don't know about " + t);
                return "\"" + Name + "\" " + sqlType + (IsPK ? " primary key" : "") + (IsAutoInc ? " autoincrement" : "") + (IsNullable ? "" : " not null");
            }

            /// <summary>Turns a value read from SQLite (long, double, string, byte[] or null) into the property's type.</summary>
            public object FromDb(object v)
            {
                if (v == null) return null;
                if (ColumnType.IsEnum) return Enum.ToObject(ColumnType, v);
                if (ColumnType == typeof(bool)) return Convert.ToInt64(v) != 0;
                if (ColumnType == typeof(DateTime)) return new DateTime(Convert.ToInt64(v));
                if (ColumnType == typeof(string)) return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                if (ColumnType == typeof(byte[])) return v as byte[];
                return Convert.ChangeType(v, ColumnType, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    public class SQLiteConnection : IDisposable
    {
        SQLite.SQLiteConnection _db;

        public string DatabasePath { get; private set; }

        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags)
        {
            DatabasePath = databasePath;
            _db = new SQLite.SQLiteConnection(databasePath, (SQLite.SQLiteOpenFlags)(int)openFlags);
        }

        public void Close()
        {
            if (_db != null) _db.Close();
            _db = null;
        }

        public void Dispose() { Close(); }

        /// <summary>Reads the whole table now; a missing table throws SQLite.SQLiteException ("no such table").</summary>
        public IEnumerable<T> Table<T>() where T : new()
        {
            // sqlite-net's Table<T> gives a TableQuery that runs its select only when enumerated
            // and turns Where and OrderBy into SQL; this one returns a filled list, so any filter
            // a caller chains runs in memory over every row.
            var map = TableMapping.Get(typeof(T));
            var rows = new List<T>();
            var stmt = SQLite.SQLite3.Prepare2(_db.Handle, "select * from \"" + map.TableName + "\"");
            try
            {
                var n = SQLite.SQLite3.ColumnCount(stmt);
                var cols = new TableMapping.Column[n];
                for (int i = 0; i < n; i++)
                    cols[i] = map.FindColumn(SQLite.SQLite3.ColumnName16(stmt, i));
                SQLite.SQLite3.Result r;
                while ((r = SQLite.SQLite3.Step(stmt)) == SQLite.SQLite3.Result.Row)
                {
                    object obj = new T();   // boxed, so rows that are structs take the values too
                    for (int i = 0; i < n; i++)
                        if (cols[i] != null)
                            cols[i].SetValue(obj, cols[i].FromDb(ReadColumn(stmt, i)));
                    rows.Add((T)obj);
                }
                if (r != SQLite.SQLite3.Result.Done)
                    throw SQLite.SQLiteException.New(r, SQLite.SQLite3.GetErrmsg(_db.Handle));
            }
            finally
            {
                SQLite.SQLite3.Finalize(stmt);
            }
            return rows;
        }

        static object ReadColumn(SQLitePCL.sqlite3_stmt stmt, int i)
        {
            switch (SQLite.SQLite3.ColumnType(stmt, i))
            {
                case SQLite.SQLite3.ColType.Integer: return SQLite.SQLite3.ColumnInt64(stmt, i);
                case SQLite.SQLite3.ColType.Float: return SQLite.SQLite3.ColumnDouble(stmt, i);
                case SQLite.SQLite3.ColType.Text: return SQLite.SQLite3.ColumnString(stmt, i);
                case SQLite.SQLite3.ColType.Blob: return SQLite.SQLite3.ColumnByteArray(stmt, i);
                default: return null;
            }
        }

        /// <summary>
        /// Only a missing table is created here; sqlite-net's CreateTable also adds the columns a
        /// type has gained to an existing table, while here an existing table keeps its old
        /// columns.
        /// </summary>
        public int CreateTable<T>()
        {
            var map = TableMapping.Get(typeof(T));
            return _db.Execute("create table if not exists \"" + map.TableName + "\"(" + string.Join(", ", map.Columns.Select(c => c.SqlDecl())) + ")");
        }

        public int DropTable<T>()
        {
            return _db.Execute("drop table if exists \"" + TableMapping.Get(typeof(T)).TableName + "\"");
        }

        public int Delete(object obj)
        {
            var map = TableMapping.Get(obj.GetType());
            if (map.PK == null)
                throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");
            return _db.Execute("delete from \"" + map.TableName + "\" where \"" + map.PK.Name + "\" = ?", map.PK.GetValue(obj));
        }

        public int DeleteAll<T>()
        {
            return _db.Execute("delete from \"" + TableMapping.Get(typeof(T)).TableName + "\"");
        }

        public int Insert(object obj, string extra = "")
        {
            if (obj == null) return 0;
            var map = TableMapping.Get(obj.GetType());
            // as in the fork: "OR REPLACE" writes the auto-increment key too, a plain insert lets SQLite choose it
            var replacing = string.Equals(extra, "OR REPLACE", StringComparison.OrdinalIgnoreCase);
            var cols = map.Columns.Where(c => replacing || !c.IsAutoInc).ToArray();
            var sql = cols.Length == 0
                ? "insert " + extra + " into \"" + map.TableName + "\" default values"
                : "insert " + extra + " into \"" + map.TableName + "\"(" + string.Join(",", cols.Select(c => "\"" + c.Name + "\""))
                    + ") values (" + string.Join(",", cols.Select(c => "?")) + ")";
            var count = _db.Execute(sql, cols.Select(c => c.GetValue(obj)).ToArray());
            if (map.PK != null && map.PK.IsAutoInc)
                map.PK.SetValue(obj, map.PK.FromDb(SQLite.SQLite3.LastInsertRowid(_db.Handle)));
            return count;
        }

        public int InsertAll(IEnumerable objects, string extra = "")
        {
            var count = 0;
            _db.RunInTransaction(() =>
            {
                foreach (var obj in objects)
                    count += Insert(obj, extra);
            });
            return count;
        }
    }
}
