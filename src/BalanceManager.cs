/*
 * Holds the balance data for harvestable resources and turns their drop tables into inventory
 * records paired with drop rates. SourceBalance is the entry point. It returns the cached list if
 * there is one. Otherwise it returns a non-empty list saved under the persistent data path.
 * Failing both, it starts a one-time coroutine that parses the preset file from StreamingAssets
 * and fills the cache when it finishes. Both GetItemRes lookups read through SourceBalance, so an
 * early call can see null until that coroutine has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GALMEZA.Game;
using GALMEZA.Game.Person;
using GALMEZA.Patterns;
using UnityEngine;

public static class BalanceManager
{
    public const string globalMapSaveName = "_globalMap.xml";
    public const string craftDbSaveName = "_craft";
    public const string itemSourcesSaveName = "_ItemSources";
    public const string shopSaveName = "_shop.xml";
    public const string animalsSaveName = "_animals.xml";

    /// <summary>
    /// A resource entry read from the item sources XML list; GetItemRes finds it by Id or Name, and
    /// files holds the drops that ToInventory converts.
    /// </summary>
    [Serializable()]
    [UnityEngine.SerializeField()]
    public class Resource
    {
        public int Id;
        public int AddType = 0;
        public string Name = "name";
        public string Type = "Tree";
        public int HP = 100;
        public int DropPeriod = 20;
        public int DropsPerObj = 5;
        public List<Drops> files = new List<Drops>();

        public override string ToString()
        {
            return string.Format("ID {0}, NAME {1}, HP {2}", Id, Name, HP);
        }
    }

    [Serializable()]
    [UnityEngine.SerializeField()]
    public class Drops
    {
        public int Cnt;
        public string Item = "Cane";
        public float Percent = 1f;

        /// <summary>
        /// Fills only Name, Count and Id, with Id looked up from the item name by
        /// DataBaseManager.NameToId; ToInventory also sets Durability and _pickuped.
        /// </summary>
        public static implicit operator Game.DataBase.InventoryRecord(Drops drops)
        {
            Game.DataBase.InventoryRecord record = new Game.DataBase.InventoryRecord()
            {
                Name = drops.Item,
                Count = drops.Cnt,
                Id = DataBaseManager.NameToId(drops.Item),
            };

            return record;
        }

        /// <summary>
        /// Pairs each drop, converted through the implicit operator above, with its Percent as the
        /// rate, keeping input order and length.
        /// </summary>
        public static GameItems.PairInvenyoryRecordRate[] getItems(Drops[] drops)
        {
            GameItems.PairInvenyoryRecordRate[] items = new GameItems.PairInvenyoryRecordRate[drops.Length];
            for (int i = 0; i < drops.Length; i++)
            {
                items[i].record = drops[i];
                items[i].rate = drops[i].Percent;
            }

            return items;
        }

    }

    [Serializable()]
    public class DatabaseStuct
    {
        public string tableName = "test";
        public List<Fields> fields = new List<Fields>();

        public DatabaseStuct()
        {
        }

        public DatabaseStuct(string tablename)
        {
            tableName = tablename;
        }
    }

    [Serializable()]
    public class Fields
    {
        public int id;
        public string name = "test";
        public int count = 1;

        public override string ToString()
        {
            return string.Format("id = {0} , name = {1} ,count = {2}", id, name, count);
        }
    }
    
    /// <summary>
    /// Extension that maps each drop to a new record marked picked up, with Durability 1 and the Id
    /// looked up from the item name, paired with the drop's Percent. For example, {Item Cane, Cnt
    /// 2, Percent 0.5} gives a record of Count 2 with rate 0.5. An empty list gives an empty array.
    /// </summary>
    public static GameItems.PairInvenyoryRecordRate[] ToInventory(this List<Drops> data)
    {
        GameItems.PairInvenyoryRecordRate[] results = new GameItems.PairInvenyoryRecordRate[data.Count];

        for (int i = 0; i < results.Length; i++)
        {
            Game.DataBase.InventoryRecord record = new Game.DataBase.InventoryRecord()
            {
                Count = data[i].Cnt,
                Durability = 1,
                _pickuped = true,
                Id = DataBaseManager.NameToId(data[i].Item),
                Name=data[i].Item
            };

            results[i] = new GameItems.PairInvenyoryRecordRate()
            {
                record = record,
                rate = data[i].Percent
            };
        }

        return results;
    }

    private static List<Resource> _shopBalance;


    public static List<Resource> ShopBalance
    {
        get { return _shopBalance; }
        // Writes are ignored unless the game is in multiplayer; the same rule applies to
        // SourceBalance.
        set
        {
            if (MySingleton.isMultiplayer)
            {
                _shopBalance = value;
            }
        }
    }

    /// <summary>
    /// The StreamingAssets loading coroutine; while it is non-null, later reads do not start a
    /// second load.
    /// </summary>
    private static IEnumerator sourceBalanceEnuml;
    private static List<Resource> _sourceBalance;

    public static List<Resource> SourceBalance
    {
        get
        {
            if (_sourceBalance != null)
            {
                return _sourceBalance;
            }

            // Saved sources take priority over the preset file; an empty saved list falls through
            // to the preset load below.
            var savedSources = GALMEZA.Patterns.Base.XmlSerial.ReadXml<List<Resource>>(Application.persistentDataPath + "/" + itemSourcesSaveName);

            if (savedSources != null && savedSources.Count > 0)
            {
                _sourceBalance = savedSources;
                
                return _sourceBalance;
            }

            // Starts at most one preset load; its callback fills _sourceBalance once the file is
            // read, so this call can still return null.
            if (sourceBalanceEnuml == null)
            {
                Debug.Log("Get preseted config");

                sourceBalanceEnuml = GALMEZA.Patterns.Base.GetFileInStreamingAssets(Application.streamingAssetsPath + "/" + itemSourcesSaveName, data =>
                {
                    Debug.Log(BalanceManager.itemSourcesSaveName);
                    _sourceBalance = GALMEZA.Patterns.Base.XmlSerial.GetObjectFromXML<List<Resource>>(data);
                });

                // The coroutine needs a live MonoBehaviour host; without the PlayerAttack instance
                // the enumerator is reset so a later read tries again.
                if (AutoSingletonMonoBehaviour<PlayerAttack>.Instance)
                {
                    AutoSingletonMonoBehaviour<PlayerAttack>.Instance.StartCoroutine(sourceBalanceEnuml);
                }
                else
                {
                    Debug.Log("Cant start Coroutine");
                    sourceBalanceEnuml = null;
                }
            }

            if (savedSources != null && savedSources.Count == 0)
            {
                Debug.LogWarning("ItemSources not found");
            }

            return _sourceBalance;
        }
        set
        {
            if (MySingleton.isMultiplayer)
            {
                _sourceBalance = value;
            }
        }
    }

    /// <summary>
    /// Throws when no source has this Id, including when SourceBalance is still null.
    /// </summary>
    public static Resource GetItemRes(int sourceId)
    {
        var source = SourceBalance?.FirstOrDefault(x => x.Id == sourceId);

        if (source == null)
        {
            throw new Exception(string.Format(@"[Balance Manager] Cant find source with ID = " + sourceId));
        }

        return source;
    }

    public static Resource GetItemRes(string sourceName)
    {
        // Spaces are stripped before matching, so "Oak Tree" looks up a Name of "OakTree"; stored
        // names must have no spaces to match.
        sourceName = new string(sourceName.Where(ch => ch != ' ').ToArray());

        // Unlike the Id overload, a missing list or name returns null instead of throwing.
        if (SourceBalance == null || SourceBalance.Count == 0)
        {
            return null;
        }

        var source = SourceBalance.FirstOrDefault(x => x != null && x.Name == sourceName);

        if (source == null)
        {
            Debug.LogWarning(string.Format(@"[Balance Manager] Cant find source with NAME = " + sourceName));
            return null;
        }

        return source;
    }
}
