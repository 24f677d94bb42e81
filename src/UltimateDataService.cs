/*
 * Keeps an in-memory cache of SQLite tables, one list per row type, and writes it back on demand.
 * Reads go through GetCachedTableOrCreate, which loads a whole table on first use; AddRecord(s),
 * RemoveRecord and InsertOrReplaceCache change only the cache, and removals wait in a pending list
 * until Write deletes them and upserts the rest. Typed objects can also be rebuilt from
 * UltimateData key-value rows: the Get methods with a TName parameter fall back to
 * UltimateDataToCache, which groups rows by Id, converts each group with ToClass and caches the
 * result under the target type. Both constructors open the connection that every database call
 * uses.
 */
using SQLite4Unity3d;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class UltimateDataService
{
    /// <summary>
    /// Full file path of the database; set by the constructors or replaced by
    /// CreateConnection(path).
    /// </summary>
    public string dbPath { get; private set; }

    /// <summary>
    /// Raised by AddRecords for each row of the merged table; the no-op initial handler lets it be
    /// invoked without a null check.
    /// </summary>
    public static event Action<object> OnRecordChanged = (a) => { };

    private SQLiteConnection _connection;

    /// <summary>
    /// Maps a row type to its cached list; lookups cast with 'as List&lt;T&gt;', so each entry is
    /// expected to be a List of that type.
    /// </summary>
    private readonly Dictionary<Type, object>
        _chachedTables = new Dictionary<Type, object>();

    /// <summary>
    /// Types whose table could not be read when first cached; Write and Rewrite create the SQLite
    /// table for these before inserting.
    /// </summary>
    public List<Type>
        CreateTables = new List<Type>();

    /// <summary>
    /// Rows taken out of the cache but still in the database, per type, as List&lt;T&gt;; Write
    /// deletes them and clears the list.
    /// </summary>
    private readonly Dictionary<Type, object>
        _deleteTable = new Dictionary<Type, object>();

    /// <summary>
    /// Equals 1 / ID_TO_GROUP_DIVIDER.
    /// </summary>
    public const float ID_TO_GROUP_FACTOR = 0.000001f;
    /// <summary>
    /// Ids carry a group in their millions: integer division gives it, e.g. 12034567 / 1000000 =
    /// 12.
    /// </summary>
    public const int ID_TO_GROUP_DIVIDER = 1000000;

    /// <summary>
    /// Uses the persistent-data location, first copying a packaged database there if none exists.
    /// </summary>
    public UltimateDataService(string DatabaseName)
    {
        dbPath = SetDataBasePath(DatabaseName);
        CreateConnection();
    	Debug.Log("[UltimateDataService] Path: " + dbPath);
    }

    /// <summary>
    /// Joins path and name with no separator, so path must end with one.
    /// </summary>
    public UltimateDataService(string path, string DatabaseName)
    {
        dbPath = path + DatabaseName;
        CreateConnection();
        Debug.Log("[UltimateDataService] Path: " + dbPath);
    }

    /// <summary>
    /// The connection is dropped, so CreateConnection must run again before any further database
    /// call.
    /// </summary>
    public void CloseConnection()
    {
        _connection.Close();
        _connection = null;
    }

    /// <summary>
    /// A non-empty path replaces dbPath first; Create | ReadWrite makes SQLite create the file if
    /// it does not exist.
    /// </summary>
    public void CreateConnection(string path = null)
    {
        if (!string.IsNullOrEmpty(path))
        {
            dbPath = path;
        }

        _connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite);
    }

    /// <summary>
    /// Returns the database path under Application.persistentDataPath; when the file is missing it
    /// reads the copy packed in the app package through the jar URL and writes it there. The loop
    /// blocks until loading ends, and on a load error the path is still returned, so the connection
    /// later opens a new empty file.
    /// </summary>
    public static string SetDataBasePath(string DatabaseName)
    {
        var filepath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

        if (!System.IO.File.Exists(filepath))
        {
            Debug.Log("Database not in Persistent path");

            string loadDb = "jar:file://" + Application.dataPath + "!/assets/" + DatabaseName;  // this is the URL to your StreamingAssets folder – check it’s correct!
            var loadingUnit = new WWW(loadDb);
            while (!loadingUnit.isDone)
            { }

            if (!string.IsNullOrEmpty(loadingUnit.error))
            {
                Debug.LogWarning("Database not loaded: " + loadingUnit.error);
                return filepath;
            }
            System.IO.File.WriteAllBytes(filepath, loadingUnit.bytes);

            Debug.LogError("Connection here");
            Debug.Log("Database written");
        }

        return filepath;
    }

    /// <summary>
    /// Cache lookup with lazy load: the first call for a type reads the whole table into a list and
    /// caches it. If reading throws, e.g. because the table does not exist, an empty list is cached
    /// instead and the type is marked in CreateTables. The returned list is the cached instance, so
    /// callers that edit it edit the cache.
    /// </summary>
    public List<T> GetCachedTableOrCreate<T>() where T : new()
    {
        var list = _chachedTables.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;

        if (list == null)
        {
            try
            {
                list = _connection.Table<T>().ToList();
                _chachedTables.Add(typeof(T), list);
            }
            catch (Exception exc)
            {
                Debug.LogWarning("Catched: " + exc.Message);
            }
        }

        if (list == null)
        {
            Debug.Log("Creating New Cache Table");

            list = new List<T>();

            CreateTables.Add(typeof(T));
            _chachedTables.Add(typeof(T), list);
        }

        return list;
    }

    /// <summary>
    /// Persists rows, by default the whole cached list for T: creates the table if marked new,
    /// deletes pending removals, then inserts every row with an OR REPLACE conflict clause.
    /// </summary>
    public void Write<T>(IEnumerable<T> datas = null) where T : new()
    {
        if (datas == null)
        {
            datas = GetCachedTableOrCreate<T>();
        }
        if (datas == null)
        {
            Debug.LogError("Try to Write Null");
            return;
        }
        // The type stays in CreateTables here, so later writes issue CreateTable again.
        if (CreateTables.Contains(typeof(T)))
        {
            _connection.CreateTable<T>();
        }
        // Pending removals are applied and the list cleared so each delete runs once.
        var deletedTableList = _deleteTable.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;
        if (deletedTableList != null)
        {
            foreach (var deletedRow in deletedTableList)
            {
                _connection.Delete(deletedRow);
            }
            deletedTableList.Clear();
        }
        _connection.InsertAll(datas, "OR REPLACE");
    }

    /// <summary>
    /// Replaces the table's whole contents: a table marked new is created and unmarked, an existing
    /// one is emptied with DeleteAll, then all rows are inserted. Pending removals in _deleteTable
    /// are left as they are.
    /// </summary>
    public void Rewrite<T>(IEnumerable<T> datas = null) where T : new()
    {
        if (datas == null)
        {
            datas = GetCachedTableOrCreate<T>();
        }
        if (datas == null)
        {
            Debug.LogError("Try to Write Null");
            return;
        }
        if (CreateTables.Contains(typeof(T)))
        {
            _connection.CreateTable<T>();
            CreateTables.Remove(typeof(T));
        }
        else
        {
            _connection.DeleteAll<T>();
        }
        _connection.InsertAll(datas);
    }

    /// <summary>
    /// Drops and recreates the table, leaving it empty in the database; the cached list is not
    /// changed.
    /// </summary>
    public void DeleteOldTable<T>() where T : new()
    {
        _connection.DropTable<T>();
        _connection.CreateTable<T>();
    }

    /// <summary>
    /// Merges rows into the cached table only. For each non-null record, the first cached element
    /// the comparer matches is replaced at its index by howToChange(existing, record); with no
    /// match the record is appended. Nothing reaches SQLite until Write or Rewrite.
    /// </summary>
    public void AddRecords<T>(T[] recordsToAdd, Func<T,T,bool> comparer, Func<T, T, T> howToChange) where T :new()
    {
        var table = GetCachedTableOrCreate<T>();

        var deletedTableList = _deleteTable.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;

        foreach (var record in recordsToAdd)
        {
            if (record == null)
                continue;

            // A record pending removal is taken off that list so the next Write keeps it; Contains
            // and Remove use T's Equals, which for UltimateData and its subclasses is reference
            // equality.
            if (deletedTableList != null && deletedTableList.Contains(record))
            {
                deletedTableList.Remove(record);
            }

            T recToChange = default(T);
            foreach (var element in table)
            {
                if (comparer(element, record))
                {
                    recToChange = element;
                    break;
                }
            }

            if (recToChange == null)
            {
                table.Add(record);
            }
            else
            {
                table[table.IndexOf(recToChange)] = howToChange(recToChange, record);
            }
        }

        // Stores the same list object under T again.
        InsertOrReplaceCaches(table);

        // Every row of the table is reported, not only the added or changed ones.
        foreach (var record in table)
        {
            OnRecordChanged(record);
        }
    }

    /// <summary>
    /// Single-record form of AddRecords with a one-argument comparer: a match is replaced by
    /// predicate(existing, record), otherwise the record itself is used. InsertOrReplaceCache then
    /// removes and re-appends it, so the touched row ends up last in the cached list. No
    /// OnRecordChanged event is raised.
    /// </summary>
    public void AddRecord<T>(T record, Func<T, bool> comparer, Func<T,T, T> predicate) where T :new()
    {
        var table = GetCachedTableOrCreate<T>();

        var deletedTableList = _deleteTable.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;

        if (table == null)
        {
            InsertOrReplaceCache(record);
            return;
        }

        var element = table.FirstOrDefault(comparer);

        Debug.Log(element == null ? "NOT FOUND" : "FOUND");

        if (element == null)
        {
            element = record;
        }
        else
        {
            element = table[table.IndexOf(element)] = predicate(element, record);
        }

        if (deletedTableList != null && deletedTableList.Contains(element))
        {
            deletedTableList.Remove(element);
        }

        InsertOrReplaceCache(element);
    }

    /// <summary>
    /// Queues a row for deletion on the next Write and drops it from the cache; the same object is
    /// not queued twice. The direct indexer throws KeyNotFoundException if T was never cached, so
    /// the table must have been read first.
    /// </summary>
    public void RemoveRecord<T>(T obj) where T : new()
    {
        var cachedTable = _chachedTables[typeof(T)] as List<T>;
        var deletedTableList = _deleteTable.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;

        if (deletedTableList == null)
        {
            _deleteTable.Add(typeof(T), new List<T>() { obj});
        }
        else if (!deletedTableList.Contains(obj))
        {
            deletedTableList.Add(obj);
        }

        if (cachedTable != null)
            cachedTable.Remove(obj);
    }

    /// <summary>
    /// Puts one item into T's cache. Without a cache entry the table is loaded or created first;
    /// with one, the item is removed and appended, so an equal item already present moves to the
    /// end instead of being duplicated.
    /// </summary>
    public void InsertOrReplaceCache<T>(T item) where T : new()
    {
        var table = _chachedTables.FirstOrDefault(x => (x.Key == typeof(T))).Value as List<T>;

        if (table == null)
        {
            table = GetCachedTableOrCreate<T>();
            table.Add(item);

            InsertOrReplaceCaches(table);
        }
        else
        {
            table.Remove(item);
            table.Add(item);
        }
    }

    /// <summary>
    /// Sets or replaces T's cache entry; Count() enumerates the sequence once just for the log.
    /// </summary>
    public void InsertOrReplaceCaches<T>(IEnumerable<T> newTable) where T : new()
    {
        Debug.Log("TABLE TO INSERT COUNT = " + newTable.Count());
        if (_chachedTables.FirstOrDefault(x=>(x.Key == typeof(T))).Value == null)
        {
            _chachedTables.Add(typeof(T), newTable);
        }
        else
        {
            _chachedTables[typeof(T)] = newTable;
        }
    }

    /// <summary>
    /// Searches T's cache and, when it is empty, tries to build it from UltimateData rows using the
    /// value found in the predicate. When T equals TName there is no fallback and default is
    /// returned.
    /// </summary>
    public T GetRecord<T, TName>(Expression<Func<T, bool>> predicateExpression) where T : new()
    {
        var table = GetCachedTableOrCreate<T>();

        if (table != null && table.Count != 0)
        {
            return table.FirstOrDefault(predicateExpression.Compile());
        }

        if (typeof(T) == typeof(TName))
        {
            Debug.LogError(string.Format("Table [{0}] Didnt exist on Path: {1} ", typeof(T).Name, dbPath));

            return default(T);
        }

        Debug.LogError(string.Format("Cached table [{0}] not found. Try to UltimateDataToCache() First", typeof(T).Name));

        // The fallback only runs for types that have an Id property.
        var field = typeof(T).GetProperties().FirstOrDefault(x => x.Name == "Id");
        if (field != null)
        {
            var id = string.Empty;

            // Example: x => x.Id == 12034567 yields "12034567", a positive int, so group 12 is
            // loaded; x => x.Name == "Axe" fails to parse, TryParse leaves idInt at 0, and the
            // name branch loads the group of the UltimateData row whose Value is "Axe".
            var body = predicateExpression.Body as BinaryExpression;

            id = GetExpressionValue(body);

            var idInt = -1;
            int.TryParse(id, out idInt);

            table = idInt > 0 ? UltimateDataToCache<T, TName>(idInt) : UltimateDataToCache<T, TName>(id);
        }

        if (table != null)
        {
            return table.FirstOrDefault(predicateExpression.Compile());
        }

        return default(T);
    }

    /// <summary>
    /// Returns T's whole cache; if it is empty and T is not TName, every UltimateData row group is
    /// converted into T and cached. Returns null when T equals TName or T has no Id property.
    /// </summary>
    public List<T> GetTable<T, TName>() where T : new()
    {
        var table = GetCachedTableOrCreate<T>();
        if (table.Count != 0)
        {
            return table;
        }

        if (typeof(T) == typeof(TName))
        {
            Debug.LogError(string.Format("Table [{0}] Didnt exist on Path: {1} ", typeof(T).Name, dbPath));

            return null;
        }

        Debug.LogError(string.Format("Cached table [{0}] not found. Try to UltimateDataToCache() First", typeof(T).Name));

        var field = typeof(T).GetProperties().FirstOrDefault(x => x.Name == "Id");
        if (field != null)
        {
            table = UltimateDataToCache<T>();

            return table;
        }

        return null;
    }

    /// <summary>
    /// Like GetRecord&lt;T, TName&gt; but returns all matches. When T equals TName an empty array
    /// is returned without fallback; UltimateDataToCache calls this with T = UltimateData, so when
    /// TName is also UltimateData its inner lookup stops here.
    /// </summary>
    public T[] GetRecords<T, TName>(Expression<Func<T, bool>> predicateExpression) where T : new()
    {
        var table = GetCachedTableOrCreate<T>();

        if (table != null && table.Count != 0)
        {
            return table.Where(predicateExpression.Compile()).ToArray();
        }

        if (typeof(T) == typeof(TName))
        {
            Debug.LogError(string.Format("Table [{0}] Didnt exist on Path: {1} ", typeof(T).Name, dbPath));

            return new T[0];
        }

        Debug.LogError(string.Format("Cached table [{0}] not found. Try to UltimateDataToCache() First", typeof(T).Name));

        var field = typeof(T).GetProperties().FirstOrDefault(x => x.Name == "Id");
        if (field != null)
        {
            var id = string.Empty;

            var body = predicateExpression.Body as BinaryExpression;

            id = GetExpressionValue(body);

            var idInt = -1;
            int.TryParse(id, out idInt);

            table = idInt > 0 ? UltimateDataToCache<T, TName>(idInt) : UltimateDataToCache<T, TName>(id);
        }

        if (table != null)
        {
            return table.Where(predicateExpression.Compile()).ToArray();
        }

        return null;
    }

    /// <summary>
    /// Pulls the comparison value out of a predicate body as text, trying in order: a constant on
    /// the right; a conversion on the right, evaluated by compiling it; a captured variable or
    /// field on the right; then a non-parameter member on the left, as in localId == x.Id. Members
    /// of the lambda parameter are skipped because they have no value without a row. Returns an
    /// empty string when none of these match.
    /// </summary>
    public string GetExpressionValue(BinaryExpression binaryExpression)
    {
        string value = string.Empty;

        if (binaryExpression == null)
            return value;

        var valueNode = binaryExpression.Right as ConstantExpression;
        if (valueNode != null)
        {
            value = valueNode.Value.ToString();
            return value;
        }
        var unaryExpressionValue = binaryExpression.Right as UnaryExpression;
        if (unaryExpressionValue != null && !IsParameterMember(unaryExpressionValue.Operand))
        {
            value = Expression.Lambda(unaryExpressionValue).Compile().DynamicInvoke().ToString();
            return value;
        }
        var memberValue = binaryExpression.Right as MemberExpression;
        if (memberValue != null && !IsParameterMember(memberValue))
        {
            value = GetValue<object>(memberValue).ToString();
            return value;
        }
        var leftMember = binaryExpression.Left as MemberExpression;
        if (leftMember != null && !IsParameterMember(leftMember))
        {
            value = GetValue<object>(leftMember).ToString();
            return value;
        }

        Debug.Log("Get Expression Value Failed");

        return value;
    }

    /// <summary>
    /// True for x.Prop where x is the lambda's own parameter, as in the x.Id of x =&gt; x.Id == 5.
    /// </summary>
    static bool IsParameterMember(Expression expression)
    {
        var member = expression as MemberExpression;
        return member != null && member.Expression is ParameterExpression;
    }

    /// <summary>
    /// Evaluates a member access that needs no parameter, such as a captured local, by compiling it
    /// into a parameterless lambda; the Convert boxes value types when T is object.
    /// </summary>
    private static T GetValue<T>(MemberExpression member)
    {
        var objectMember = Expression.Convert(member, typeof(T));
        var getterLambda = Expression.Lambda<Func<T>>(objectMember);
        var getter = getterLambda.Compile();
        return getter();
    }

    /// <summary>
    /// Cache-only lookup: loads or creates T's table but never falls back to UltimateData
    /// conversion.
    /// </summary>
    public T GetRecord<T>(Func<T, bool> predicate) where T : new()
    {
        var table = GetCachedTableOrCreate<T>();
        if (table == null)
            return default(T);

        return table.FirstOrDefault(predicate);
    }

    /// <summary>
    /// Same as above for all matches; an empty cache gives an empty array.
    /// </summary>
    public T[] GetRecords<T>(Func<T, bool> predicate) where T : new()
    {
        return GetCachedTableOrCreate<T>().Where(predicate).ToArray();
    }

    /// <summary>
    /// Group part of an id minus 10, e.g. 12034567 / 1000000 = 12, then 12 - 10 = 2. Ids below
    /// 10000000 give a negative result, which is logged.
    /// </summary>
    public static int ToItemType(int id)
    {
        int result = id / ID_TO_GROUP_DIVIDER - 10;
        if (result < 0)
        {
            Debug.LogError("WRONG ID " + id);
        }
        return result;
    }

    /// <summary>
    /// Digit in the ten-thousands place, e.g. 12034567 % 100000 = 34567, then / 10000 = 3; only a
    /// negative id gives a negative result, since C# % keeps the dividend's sign.
    /// </summary>
    public static int ToItemTir(int id)
    {
        int result = Mathf.RoundToInt(id % 100000) / 10000;
        if (result < 0)
        {
            Debug.LogError("WRONG ID " + id);
        }
        return result;
    }

    /// <summary>
    /// Builds T objects from the UltimateData rows of id's group and makes them T's cache. Rows
    /// come from GetRecords with a group test, e.g. id 12034567 selects Ids 12000000 through
    /// 12999999, or from an empty array when that returns null. The new list replaces any earlier
    /// cache for T, so only this group stays cached.
    /// </summary>
    public List<T> UltimateDataToCache<T, TName>(int id) where T : new()
    {
        var datas = (GetRecords<UltimateData, TName>(x => (x.Id / ID_TO_GROUP_DIVIDER == id / ID_TO_GROUP_DIVIDER)) ?? new UltimateData[0]).OrderBy(x => x.Id).ToArray();

        var idList = datas.GroupBy(x => x.Id).Select(x => x.First()).ToArray();

        var tableData = new List<UltimateData>[idList.Length];

        for (int i = 0; i < idList.Length; i++)
        {
            tableData[i] = new List<UltimateData>(3);
        }

        int di = 0;

        // Rows are sorted, so each Id's rows are consecutive and di walks datas once while each
        // bucket takes as many rows as its Id has; e.g. Ids [5, 5, 7] give buckets [5, 5] and [7].
        for (int i = 0; i < idList.Length; i++)
        {
            for (int j = 0; j < datas.Count(x => x.Id == idList[i].Id); j++)
            {
                tableData[i].Add(datas[di]);

                di++;
            }
        }

        var table = tableData.ToClass<T>().Where(x => x != null).ToList();

        InsertOrReplaceCaches(table);

        return table;
    }

    /// <summary>
    /// Finds the first cached UltimateData row whose Value equals name and loads that row's Id
    /// group; returns null if no row matches.
    /// </summary>
    public List<T> UltimateDataToCache<T, TName>(string name) where T : new()
    {
        var property = GetRecord<UltimateData>(x => x.Value == name);

        if (property == null)
            return null;

        return UltimateDataToCache<T, TName>(property.Id);
    }

    /// <summary>
    /// Same conversion over every UltimateData row with no group filter; the result replaces T's
    /// cache.
    /// </summary>
    public List<T> UltimateDataToCache<T>() where T : new()
    {
        var datas = GetCachedTableOrCreate<UltimateData>().OrderBy(x => x.Id).ToArray();

        var idList = datas.GroupBy(x => x.Id).Select(x => x.First()).ToArray();

        var tableData = new List<UltimateData>[idList.Length];

        for (int i = 0; i < idList.Length; i++)
        {
            tableData[i] = new List<UltimateData>(3);
        }

        int di = 0;

        for (int i = 0; i < idList.Length; i++)
        {
            for (int j = 0; j < datas.Count(x => x.Id == idList[i].Id); j++)
            {
                tableData[i].Add(datas[di]);
                di++;
            }
        }

        var table = tableData.ToClass<T>().ToList();

        InsertOrReplaceCaches(table);

        return table;
    }

    public void AddChestDB(int chestInstanceId, int capacity)
    {
    }
}
