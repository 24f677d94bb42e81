/*
 * Lazily opens two UltimateDataService stores and routes inventory changes through them: a balance
 * (configuration) database and a per-save game database whose file name comes from the current
 * global save id. Inventory additions merge records by Id through a combine delegate. They enforce
 * a slot limit (base, armour bonus and SLOT currency) and a per-stack limit, raise static events
 * for gained and lost drops, and fire GET_ITEM signals. Saving writes the inventory and chest
 * tables, and a save id change closes and drops the game store so the next access reopens it under
 * the new name. Static helpers map ids to names, type numbers, sprites and resource paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Game.DataBase;
using Game.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class DataBaseManager : GALMEZA.Patterns.Singleton<DataBaseManager>
{
    #region dataServices

    /// <summary>
    /// Cached balance service, built on the first read of BalanceDataBase and cleared again by
    /// DropDataServiceCache.
    /// </summary>
    static UltimateDataService _balanceDataBase;
    public static UltimateDataService BalanceDataBase
    {
        get
        {
            // A BalanceUltimate.db already present in persistentDataPath takes precedence;
            // otherwise the service is opened by file name alone through the one-argument
            // constructor.
            if (_balanceDataBase == null)
            {
                if (System.IO.File.Exists(Application.persistentDataPath+System.IO.Path.DirectorySeparatorChar+"BalanceUltimate.db"))
                {
                    Debug.LogWarning("[DataBaseManager] -> Connectiong loaded balance. ");
                    _balanceDataBase=new UltimateDataService(Application.persistentDataPath+System.IO.Path.DirectorySeparatorChar, "BalanceUltimate.db");
                }
                else
                {
                    _balanceDataBase = new UltimateDataService("BalanceUltimate.db");
                }
            }

            return _balanceDataBase;
        }
    }

    /// <summary>
    /// Game store cache; it is set to null whenever the save id changes, so the next access opens
    /// the file for the new id.
    /// </summary>
    static UltimateDataService _gameDataBase;

    public const string DB_POSTFIX = "Ultimate";
    public const string DB_EXT = ".db";

    public const string GAME_DB_KEY = "Game";
    public const string ANDROID_KEY = "Android";
    public const string CONFIG_DB_KEY = "Balance";

    public const string DATABASE_SYNC_KEY = "DATABASE_SYNC";

    public static string gameDataBaseName
    {
        // The save id is concatenated in front of the fixed parts, so a save id of 3 yields
        // "3AndroidGameUltimate.db".
        get { return GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId + ANDROID_KEY + GAME_DB_KEY + DB_POSTFIX+".db"; }
    }

    public static UltimateDataService GameDataBase
    {
        // Built once and then reused; because the name depends on the save id, the cache must be
        // dropped when the id changes, which OnChangeId does.
        get { return _gameDataBase ?? (_gameDataBase = new UltimateDataService(gameDataBaseName)); }
    }
    #endregion
    #region Inventory Limit

    const int INVENTORY_LIMIT_BASE = 10;
    public const int SLOT_STACK_LIMIT = 1000;
    /// <summary>
    /// Static and shared by every caller; OnArmourEquipedHandler raises or lowers it as armour is
    /// equipped or removed.
    /// </summary>
    public static int InventoryBonusSlots;
    public static int INVENTORY_LIMIT
    {
        // Recomputed on every read, e.g. base 10 + armour bonus 2 + SLOT currency 3 gives a limit
        // of 15.
        get { return INVENTORY_LIMIT_BASE + InventoryBonusSlots + Wallet.GetCurrency("SLOT"); }
    }
    #endregion

    public void Awake()
    {
        SyncDataBaseVersions();
    }

    /// <summary>
    /// Only the presence of the PlayerPrefs key matters; true stores an empty string under it and
    /// false deletes it.
    /// </summary>
    public bool IsSynced
    {
        get { return PlayerPrefs.HasKey(DATABASE_SYNC_KEY); }
        set
        {
            if (value)
            {
                PlayerPrefs.SetString(DATABASE_SYNC_KEY,string.Empty);
            }
            else
            {
                PlayerPrefs.DeleteKey(DATABASE_SYNC_KEY);
            }
        }
    }
    
    void SyncDataBaseVersions()
    {

    }

    [ContextMenu("DropDataService")]
    public void DropDataServiceCache()
    {
        // Only the references are cleared, without CloseConnection, and the next property read
        // constructs fresh services.
        _balanceDataBase = null;
        _gameDataBase = null;
    }

    public static void DropGamaDataCache()
    {
        _gameDataBase = null;
    }

    [ContextMenu("Weapon")]
    void Weapon()
    {
        // Context-menu timing probe that counts balance Weapon records whose Id equals _weaponId
        // and logs the count with the elapsed ticks.
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        var count =
            BalanceDataBase.GetRecords<Game.DataBase.Weapon, UltimateData>(x => x.Id == _weaponId)
                .Length;


        stopWatch.Stop();

        Debug.LogWarning(count +" Stopwatch " + stopWatch.ElapsedTicks);
        stopWatch.Reset();

    }

    [ContextMenu("Food")]
    void Food()
    {
        // The predicate is built by hand and is equivalent to x => x.Name == _foodName, using
        // BaseItem's Name getter and string equality. The private field is read through a constant
        // of this, so the inspector value is read when the predicate is evaluated.
        var parameter = Expression.Parameter(typeof(Food), "x");

        var stopWatch = new Stopwatch();
        
        stopWatch.Start();
        var count =
            BalanceDataBase.GetRecords<Food, UltimateData>(
                Expression.Lambda<Func<Food, bool>>(Expression.Equal(Expression.Property(parameter, typeof(BaseItem).GetMethod("get_Name")), Expression.Field(Expression.Constant(this), typeof(DataBaseManager).GetField("_foodName", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic)), false, typeof(string).GetMethod("op_Equality", System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null, new Type[]{typeof(string), typeof(string)}, null)), new ParameterExpression[]{parameter}))

                .Length;

        stopWatch.Stop();

        Debug.LogWarning(count +" Stopwatch " + stopWatch.ElapsedTicks);
        stopWatch.Reset();

    }

    /// <summary>
    /// Inspector test value for the Weapon probe.
    /// </summary>
    [SerializeField]
    int _weaponId=13000001;

    /// <summary>
    /// Inspector test value for the Food probe.
    /// </summary>
    [SerializeField]
    string _foodName="BadWater";

    [ContextMenu("IncertOrReplaceInventoryRecord")]
    void IncertOrReplaceInventoryRecord()
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        // The serialized instance itself, not a copy, is written into the balance cache.
        BalanceDataBase.InsertOrReplaceCache(_recordToAdd);
        stopWatch.Stop();

        Debug.LogWarning("AddInventoryRecord Stopwatch " + stopWatch.ElapsedTicks);
    }

    [ContextMenu("AddInventoryRecord")]
    void AddInventoryRecord()
    {

        var stopWatch = new Stopwatch();
        stopWatch.Start();



        // A copy is passed, so the serialized _recordToAdd object is never handed to the store; a
        // matching Id is merged with InventoryRecord's + operator.
        GameDataBase.AddRecord(_recordToAdd.Copy(), (rec) => rec.Id == _recordToAdd.Id,
            (record, record1) => record + record1);

        stopWatch.Stop();

        Debug.LogWarning("AddInventoryRecord Stopwatch " + stopWatch.ElapsedTicks);
    }


    /// <summary>
    /// No slot or stack limits are applied here. The GET_ITEM signal carries the copy's id and
    /// count, OnGetDrop receives the caller's original object, and the result is always null.
    /// </summary>
    public InventoryRecord AddInventoryRecordNoLimit(InventoryRecord recordToAdd)
    {
        if (recordToAdd == null)
        {
            Debug.Log("NULL Record: ");
            return null;
        }
        Debug.Log("AddInventoryRecord: " + recordToAdd.Id);
        var bdRecord = recordToAdd.Copy();
        GameDataBase.AddRecord(bdRecord, (rec) => rec.Id == bdRecord.Id, (record, record1) => record + record1);
        GameSignals.Inventory?.Fire(EventConstants.Inventory.GET_ITEM, bdRecord.Id.ToString(), bdRecord.Count.ToString());

        if (OnGetDrop != null)
            OnGetDrop(new List<InventoryRecord>() {recordToAdd});
        return null;
    }

    public int TotalInventorySlots()
    {
        return GameDataBase.GetCachedTableOrCreate<InventoryRecord>()
            .Sum(x => (int) Mathf.Clamp01(x.Count - x._equipedCount));
    }

    public static event Action<InventoryRecord> OnRecordDelete;

    public void RemoveInventoryRecord(InventoryRecord recordToRemove)
    {
        // Listeners are notified before removal, while the record is still in the store.
        if (OnRecordDelete != null)
            OnRecordDelete(recordToRemove);
        GameDataBase.RemoveRecord(recordToRemove);
    }

	public static event Action<List<InventoryRecord>> OnGetDrop;
	public static event Action<List<InventoryRecord>> OnLooseDrop;

	/// <summary>
	/// Each incoming record without an existing nonzero stack needs a new slot, and once the
	/// projected total exceeds INVENTORY_LIMIT such records are rejected. Lookups go against the
	/// store, not earlier list entries, so two new records with the same Id each take a slot. With
	/// limit 10, 9 slots used and three new ids, the totals run 10, 11, 12 and the last two are
	/// rejected.
	/// </summary>
	public List<InventoryRecord> AddInventoryRecords(List<InventoryRecord> recordToAdd)
    {
        Debug.Log("[DataBaseManager] -> AddRecords"+recordToAdd.Count);

        List<InventoryRecord> destroyList= new List<InventoryRecord>();
        int currentSlotsStart = TotalInventorySlots();
        int currentSlots = currentSlotsStart;
        foreach (var inventoryRecord in recordToAdd)
        {
            var record = GameDataBase.GetRecord<InventoryRecord>(rec => rec.Id == inventoryRecord.Id);
            bool isSpace = record != null && record.Count!=0;
            if (!isSpace)
            {
                currentSlots++;
                if (currentSlots > INVENTORY_LIMIT)
                {
                    destroyList.Add(inventoryRecord);
                }
            }
        }


        // The indicator counts every new slot, including rejected ones; in the example above it
        // shows "3".
        if (currentSlotsStart != currentSlots)
        {
            Debug.Log("(currentSlotsStart != currentSlots) " + currentSlotsStart + " " + currentSlots);
            GameUIManager.Instance.GetControllerRecursive<InventoryTabUIController>()
                .ButtonIndicator.Indicate((currentSlots - currentSlotsStart).ToString());
        }
        
        // The caller's list is changed in place, so afterwards it holds only the accepted records,
        // while the rejected ones are returned.
        recordToAdd.RemoveAll((x) => destroyList.Contains(x));
        if (recordToAdd.Count>0 && OnGetDrop!=null) OnGetDrop(recordToAdd);
        if (destroyList.Count > 0 && OnLooseDrop != null) OnLooseDrop(destroyList);

        // Accepted records are merged into existing ones by Id, with counts combined through the +
        // operator.
        GameDataBase.AddRecords(recordToAdd.ToArray(), (rec1, rec2) => rec1.Id == rec2.Id,
            (record, record1) => record + record1);
        foreach (var added in recordToAdd) GameSignals.Inventory?.Fire(EventConstants.Inventory.GET_ITEM, added.Id.ToString(), added.Count.ToString());

        return destroyList;
    }

    [SerializeField] InventoryRecord _recordToAdd = new InventoryRecord() {Id = 13000001, Count = 19, Durability = 100, Name = "Default Name"};

    [ContextMenu("AddInventoryRecordLimitedContext")]
    public void AddInventoryRecordLimitedContext()
    {
        AddInventoryRecordLimited(_recordToAdd);
    }

    /// <summary>
    /// Caps a single stack at SLOT_STACK_LIMIT and returns a copy whose Count is the overflow; the
    /// inventory slot limit is not checked. With 900 stored and 250 added, the stored count becomes
    /// 1000 and 150 is returned, while a new record of 1200 is stored as 1000 and returns 200.
    /// </summary>
    public InventoryRecord AddInventoryRecordLimited(InventoryRecord recodToAdd)
    {
        // Copied first so that rewriting Count below does not alter the caller's object.
        recodToAdd = recodToAdd.Copy();
        var record = GameDataBase.GetRecord<InventoryRecord>(rec => rec.Id == recodToAdd.Id);
        int drop = 0;
        if (record == null)
        {
            drop = recodToAdd.Count - DataBaseManager.SLOT_STACK_LIMIT;
            if (drop > 0)
            {
                recodToAdd.Count = DataBaseManager.SLOT_STACK_LIMIT;
            }
            // A further copy is stored, so the returned overflow object and the stored record are
            // separate instances.
            GameDataBase.InsertOrReplaceCache(recodToAdd.Copy());
        }
        else
        {
            // The fetched record is changed in place and then written back through
            // InsertOrReplaceCache.
            drop = record.Count + recodToAdd.Count - DataBaseManager.SLOT_STACK_LIMIT;
            if (drop > 0)
            {
                record.Count = DataBaseManager.SLOT_STACK_LIMIT;
            }
            else
            {
                record.Count += recodToAdd.Count;
            }
            GameDataBase.InsertOrReplaceCache(record);
        }
        // When nothing overflows, the drop is zero or negative (100 stored + 50 added gives -850),
        // so only a positive Count means items were left over.
        recodToAdd.Count = drop;
        Debug.Log("Drop: " + recodToAdd.Count);
        return recodToAdd;
    }

    #region Utils
    /// <summary>
    /// Persists the cached inventory and chest tables of the game store; OnSaveHandler calls it on
    /// every save.
    /// </summary>
    [ContextMenu("Write")]
    public static void Write()
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        Debug.Log("Write<InventoryRecord>: ");
        GameDataBase.Write( GameDataBase.GetCachedTableOrCreate<InventoryRecord>());
        Debug.Log("Write<ChestRecord>: ");
        GameDataBase.Write( GameDataBase.GetCachedTableOrCreate<ChestRecord>());
        stopWatch.Stop();
        Debug.LogWarning("[DataBaseManager] Write Stopwatch " + stopWatch.ElapsedTicks);
        stopWatch.Reset();
    }

    public void OnEnable()
    {
        // Subscriptions are added here and removed in OnDestroy.
        GALMEZA.Game.SaveLoadModule.SaveController.OnSave += OnSaveHandler;
        GALMEZA.Game.SaveLoadModule.SaveController.OnSaveIdChange += OnChangeId;

        PlayerEquipManager.OnArmourEquiped += OnArmourEquipedHandler;
    }

    public void OnDestroy()
    {
        GALMEZA.Game.SaveLoadModule.SaveController.OnSave -= OnSaveHandler;
        GALMEZA.Game.SaveLoadModule.SaveController.OnSaveIdChange -= OnChangeId;

        PlayerEquipManager.OnArmourEquiped -= OnArmourEquipedHandler;
    }

    void OnChangeId(int saveId)
    {
        // The open connection is closed before the cache is dropped, so the old file is released
        // before a new name is used.
        if (_gameDataBase != null)
            _gameDataBase.CloseConnection();
        DropGamaDataCache();
    }

    void OnArmourEquipedHandler(Armour armour, bool state)
    {
        // Adds the armour's bonus when equipped and subtracts it when removed, e.g. +4 then -4
        // returns to the previous value.
        InventoryBonusSlots += armour.BonusInventorySlots*(state ? 1 : -1);
        Debug.Log("BONUS SLOTS " + InventoryBonusSlots);
    }

    void OnSaveHandler(int saveID)
    {
        Write();
    }

    void OnLoadHandler(int loadID)
    {

    }
    #endregion

    #region QueryManager
    [ContextMenu("Close Connection")]
    void Close()
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        BalanceDataBase.CloseConnection();
        stopWatch.Stop();
        Debug.LogWarning(" Write Stopwatch " + stopWatch.ElapsedTicks);
        stopWatch.Reset();
    }

    [ContextMenu("Create Connection")]
    void Create()
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        BalanceDataBase.CreateConnection(null);
        stopWatch.Stop();
        Debug.LogWarning(" Write Stopwatch " + stopWatch.ElapsedTicks);
        stopWatch.Reset();
    }


    [ContextMenu("List Lost Sprites")]
    void LostSprites()
    {
        var items = BalanceDataBase.GetCachedTableOrCreate<UltimateData>();
        var names = new List<string>();
        foreach (var item in items)
        {
            if (ToSprite(item.Id) == null)
            {
                var name = IdToName(item.Id);
                if (!names.Contains(name))
                    names.Add(name);
            }
        }
        string logList = string.Empty;
        foreach (var s in names)
        {
            logList += (s + "\n");
        }
        Debug.Log(logList);
    }

    [ContextMenu("Check Craft Results")]
    void CheckCraftResults()
    {
        // Keeps only craft pivots whose ResultId matches the Id of some balance item and writes
        // that filtered list back.
        var craftItems = BalanceDataBase.GetRecords<CraftPivot, CraftPivot>(x => x.RecepieId!=0);

        var items = BalanceDataBase.GetRecords<UltimateData, BaseItem>(x => x.Id != 0);
        craftItems = craftItems.Where(x => items.Any(item => item.Id == x.ResultId)).ToArray();
        BalanceDataBase.Write(craftItems.ToList());
        Debug.Log("CheckCraftResults");
    }

    public static string IdToName(int id)
    {
        // Balance rows are matched on both Id and PropertyName "Name"; a missing row logs an error
        // and returns null.
        var nameData = BalanceDataBase.GetRecord<UltimateData>(data => data.Id == id && data.PropertyName=="Name");
        if (nameData == null)
        {
            Debug.LogError(id+" Name Not found");
            return null;
        }
        return nameData.Value;
    }

    public static int NameToId(string name)
    {
		// Only the first space-separated word is looked up, so "Stone Axe" searches for "Stone",
		// and it matches any row whose Value equals it.
		name=name.Split(' ')[0];
        var itemData = BalanceDataBase.GetRecord<UltimateData>(data => data.Value == name);
        if (itemData == null)
        {
            Debug.LogWarning("[DataBaseManager] Cant Find Name : " + name);
            return -1;
        }
        return itemData.Id;
    }

    public static ItemTypes IdToType(int id)
    {
        // The type comes from the millions part minus INVENTORY_LIMIT_BASE: 13000001 gives 13 - 10
        // = 3. Changing that constant therefore also shifts this mapping.
        return (ItemTypes)(id / 1000000 - INVENTORY_LIMIT_BASE);
    }

    public static int IdToTypeId(int id)
    {
        return id / 1000000 - INVENTORY_LIMIT_BASE;
    }
    #endregion

    public const string SPRITE_SHEET_PATH = "_allIcons";
    public const string ICONS_FOLDER = "Icons";
    static List<Sprite> _items=new List<Sprite>(128); 
    static List<Sprite> ItemsSprites { get { return _items; } }


    public static string[] quality = new[] {"Makeshift", "Skilful"};

    public static Sprite ToSprite(int id)
    {
        return ToSprite(IdToName(id));
    }

    /// <summary>
    /// A quality word found anywhere makes the first characters of its length be cut, which removes
    /// the word only when it leads the name: "MakeshiftKnife" becomes "Knife".
    /// </summary>
    public static Sprite ToSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        foreach (var s in quality)
        {
            if (name.Contains(s))
            {
                name = name.Substring(s.Length);
                break;
            }
        }
        // Cached sprites are matched case-insensitively, and the last match wins.
        var sprite = ItemsSprites.LastOrDefault(x => x != null && string.Equals(x.name, name, StringComparison.CurrentCultureIgnoreCase));
        if (sprite == null)
        {
            // Loads from Icons under Resources. A failed load adds null to the cache, and nulls
            // are skipped by the search, so a missing icon is reloaded on every call.
            sprite = Resources.Load<Sprite>(ICONS_FOLDER+System.IO.Path.DirectorySeparatorChar + name);
            ItemsSprites.Add(sprite);
        }
        return sprite;
    }

    public static string[] tirs = new[]
    {
        "Cane",
        "Wooden",
        "Stone"
    };

    /// <summary>
    /// Tier prefixes are tried in array order, and the first one contained in the name picks the
    /// folder. "WoodenSpear" returns "Wooden/WoodenSpear", and a name with no tier returns just the
    /// name.
    /// </summary>
    public static string GetResourcesPath(string objectName)
    {
        string searchName = null;
        string folder = null;
        foreach (var prefix in tirs)
        {
            if (objectName.Contains(prefix))
            {
                folder = prefix+"/";
                searchName = objectName.Substring(prefix.Length);
                break;
            }
        }
        if (string.IsNullOrEmpty(searchName))
            searchName = objectName;
        return folder + objectName;
    }



    /// <summary>
    /// Applies the same quality-prefix cut as ToSprite without a sprite lookup; null or empty input
    /// is returned unchanged.
    /// </summary>
    public static string ClearName(string objectName)
    {
        if (string.IsNullOrEmpty(objectName))
            return objectName;
        
        foreach (var s in quality)
        {
            if (objectName.Contains(s))
            {
                objectName = objectName.Substring(s.Length);
                break;
            }
        }

        return objectName;
    }
}
