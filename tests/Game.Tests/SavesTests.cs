/*
 * Exercises each persistence layer the game scripts call. These are the binary save-slot file, the
 * checksummed player prefs, and the SQLite service that folds name/value rows into typed items.
 * They also cover the inventory database across reopening, a pause save and a restart, slot
 * switching, the slot limit and loot pickup. Scene builds the objects the inventory code works
 * with, Set fills their private fields by reflection, and CountOf reads a count from the static
 * game database. Tests that touch the inventory call Scene before any DataBaseManager work.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GALMEZA.Game;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;
using Game.UI;
using GameItems;
using HelperSystem.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section B: the save file, the tamper-checked prefs and the SQLite databases, as the game's scripts call them.</summary>
    public class SavesTests : GameTest
    {
        /// <summary>
        /// Each BinSaveToFile on the same path starts from what the last WriteAll stored, so later
        /// instances act as later sessions.
        /// </summary>
        [Fact]
        public void SaveSlotFileKeepsKeysAcrossSessions()
        {
            string file = Path.Combine(Application.persistentDataPath, "SaveSlot1");
            var slot = new BinSaveToFile(file);
            slot.SetKey("Gold", 120);
            slot.SetKey("Name", "Robinson");
            // A second SetKey on the same key replaces the value, so the file holds 150, not 120.
            slot.SetKey("Gold", 150);
            slot.WriteAll();

            var next = new BinSaveToFile(file);
            Assert.Equal(150, next.GetKey("Gold"));
            Assert.Equal("Robinson", next.GetKey("Name"));
            // The deletion reaches the file only with the WriteAll after it, which a third
            // instance then checks.
            next.DeleteKey("Name");
            next.WriteAll();
            Assert.False(new BinSaveToFile(file).HasKey("Name"));
        }

        /// <summary>
        /// Values written through SafePlayerPrefs must read back after a reset. A raw edit that
        /// leaves the stored checksum stale must be rejected in favour of the default.
        /// </summary>
        [Fact]
        public void SafePlayerPrefsReadBackAndRejectEditedValues()
        {
            SafePlayerPrefs.SetInt("Level", 7);
            SafePlayerPrefs.SetString("Player", "Robinson");
            SafePlayerPrefs.SetFloat("Exp", 2.5f);
            Engine.Reset();     // the prefs are read again from the device's file
            Assert.Equal(7, SafePlayerPrefs.GetInt("Level"));
            Assert.Equal("Robinson", SafePlayerPrefs.GetString("Player"));
            Assert.Equal(2.5f, SafePlayerPrefs.GetFloat("Exp"));

            // as an earlier run of the game wrote it: the checksum key and value must not depend on the process
            PlayerPrefs.SetString("Player", "Friday");
            // The checksum entry is written with fixed literal numbers, not computed here, so the
            // check must reproduce them in any process.
            PlayerPrefs.SetInt("-704817916", 2112549247);
            Assert.Equal("Friday", SafePlayerPrefs.GetString("Player"));

            // These raw PlayerPrefs writes leave the checksum as it was for the old values.
            PlayerPrefs.SetInt("Level", 99);
            PlayerPrefs.SetString("Player", "Cheater");
            PlayerPrefs.SetFloat("Exp", 1000f);
            // Rejected reads return the caller's default: 1 and "none" here, and 0f for GetFloat
            // called without one.
            Assert.Equal(1, SafePlayerPrefs.GetInt("Level", 1));
            Assert.Equal("none", SafePlayerPrefs.GetString("Player", "none"));
            Assert.Equal(0f, SafePlayerPrefs.GetFloat("Exp"));
        }

        [Fact]
        public void BalanceDbBuildsTypedItemsFromUltimateDataRows()
        {
            // BalanceUltimate.db as the device holds it: one name/value row per item property.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(DataPath, "BalanceUltimate.db")))
            {
                // Every value is stored as text with the Type column "String", so the service must
                // parse the numbers itself.
                db.Execute("create table UltimateData(Id integer, PropertyName varchar, Value varchar, Type varchar)");
                // Item 13000001 has three rows, split by a Fish row. Axe's row is inserted last.
                foreach (var row in new[] { "13000001,Name,Berry", "13000002,Name,Fish", "13000001,FoodRegen,5", "13000001,EnergyRegen,0.5", "12000001,Name,Axe" })
                {
                    var v = row.Split(',');
                    db.Execute("insert into UltimateData values (?, ?, ?, ?)", int.Parse(v[0]), v[1], v[2], "String");
                }
            }
            var balance = new UltimateDataService("BalanceUltimate.db");
            int id = 13000001;

            // The Name, FoodRegen and EnergyRegen rows of 13000001 fold into one Food, with "5"
            // parsed to int 5 and "0.5" to 0.5f.
            var food = balance.GetRecords<Food, UltimateData>(x => x.Id == id).Single();

            Assert.Equal(("Berry", 5, 0.5f), (food.Name, food.FoodRegen, food.EnergyRegen));
            // Fish has only a Name row yet still becomes a Food, so one record comes out per id.
            Assert.Equal(new[] { "Berry", "Fish" }, balance.GetCachedTableOrCreate<Food>().Select(f => f.Name));
            // Axe comes first though its row was written last, and every id becomes a Weapon
            // regardless of its properties.
            Assert.Equal(new[] { "Axe", "Berry", "Fish" }, balance.GetTable<Weapon, UltimateData>().Select(w => w.Name));   // one item's rows apart in the table
            long fish = 13000002;
            int axe = 12000001;
            Assert.Equal("Fish", balance.GetRecord<Supply, UltimateData>(x => x.Id == (int)fish).Name);   // a conversion on the right
            Assert.Equal("Axe", balance.GetRecord<Armour, UltimateData>(x => axe == x.Id).Name);          // the operands reversed
            // A database without the table gives null rather than throwing.
            Assert.Null(new UltimateDataService("Empty.db").GetRecord<Food, BaseItem>(x => x.Id == id));   // no UltimateData table
            // ToUltimate goes the other way, turning an item into name/value rows for the given
            // id.
            Assert.Equal("", new Food().ToUltimate(13000003).Single(d => d.PropertyName == "Name").Value);  // a null string is stored empty
        }

        [Fact]
        public void GameDbWritesInventoryAndReadsItBackAfterReopening()
        {
            // No game DB yet and none packaged to copy: the first open starts empty.
            var game = new UltimateDataService("1AndroidGameUltimate.db");
            // Both calls return the same list, so edits to it are what Write later stores.
            Assert.Same(game.GetCachedTableOrCreate<InventoryRecord>(), game.GetCachedTableOrCreate<InventoryRecord>());   // a new table: the cache keeps the list it hands out
            System.Func<InventoryRecord, InventoryRecord, bool> sameId = (a, b) => a.Id == b.Id;
            System.Func<InventoryRecord, InventoryRecord, InventoryRecord> merge = (a, b) => a + b;
            // Trace: Berry 2 and 12000001 at 1; +3 merges Berry to 5; 11000001 is added; the +1
            // merge builds a new record, making Berry 6.
            game.AddRecords(new[] { new InventoryRecord(13000001, 2) { Name = "Berry" }, new InventoryRecord(12000001, 1) }, sameId, merge);
            game.AddRecords(new[] { new InventoryRecord(13000001, 3) }, sameId, merge);
            game.AddRecords(new[] { new InventoryRecord(11000001, 1) }, sameId, merge);
            game.AddRecords(new[] { new InventoryRecord(13000001, 1) }, sameId, (a, b) => new InventoryRecord(a.Id, a.Count + b.Count));   // a merge into a new record
            // AddRecord with a predicate merges into the existing 12000001 row, raising it from 1
            // to 2.
            game.AddRecord(new InventoryRecord(12000001, 1), r => r.Id == 12000001, (a, b) => new InventoryRecord(a.Id, a.Count + b.Count));
            Assert.Equal(new[] { 2 }, game.GetRecords<InventoryRecord>(r => r.Id == 12000001).Select(r => r.Count));
            game.Write(game.GetCachedTableOrCreate<InventoryRecord>());
            // The removal reaches the file only through the Write after it.
            game.RemoveRecord(game.GetRecord<InventoryRecord>(r => r.Id == 11000001));
            game.Write(game.GetCachedTableOrCreate<InventoryRecord>());
            // The connection is closed before the same file is opened again below.
            game.CloseConnection();

            var reopened = new UltimateDataService("1AndroidGameUltimate.db");
            var rows = reopened.GetCachedTableOrCreate<InventoryRecord>();
            // Expected on reopening: 11000001 removed, 12000001 at 2, Berry at 6; sorted by id to
            // avoid depending on row order.
            Assert.Equal(new[] { (12000001, 2), (13000001, 6) }, rows.Select(r => (r.Id, r.Count)).OrderBy(r => r.Id));
            reopened.RemoveRecord(rows.Single(r => r.Id == 12000001));
            reopened.Write(reopened.GetCachedTableOrCreate<InventoryRecord>());
            reopened.CloseConnection();

            // A third open sees only Berry, so a removal after reopening is written as well.
            Assert.Equal(new[] { 13000001 }, new UltimateDataService("1AndroidGameUltimate.db").GetCachedTableOrCreate<InventoryRecord>().Select(r => r.Id));
        }

        /// <summary>
        /// Writes an instance field, public or private, by name and returns the target so calls can
        /// be chained. A wrong name makes GetField return null and the call throw.
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>What the game scene holds for the inventory jobs: database manager, UI root with the inventory tab's badge, tips, pool.</summary>
        static DataBaseManager Scene()
        {
            // The badge gets its background object and text field set directly, since nothing else
            // here assigns them.
            var badge = new GameObject("Badge").AddComponent<GameButtonIndicator>();
            Set(badge, "IndicatorBackground", new GameObject("BadgeBackground"));
            Set(badge, "IndicatorField", badge.gameObject.AddComponent<Text>());
            var tab = new GameObject("InventoryTab").AddComponent<InventoryTabUIController>();
            tab.ButtonIndicator = badge;
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new UIController[] { tab };
            Set(new GameObject("Tips").AddComponent<TipsController>(), "_tipText", new GameObject("TipText").AddComponent<Text>());
            // The pool object is created under the exact name "~SmartPool".
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            return new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
        }

        static int CountOf(int id)
        {
            // An id with no inventory record counts as 0. The lookup goes through the static game
            // database of the current slot.
            var record = DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id);
            return record == null ? 0 : record.Count;
        }

        [Fact]
        public void KeysAndInventorySavedOnPauseSurviveARestart()
        {
            var fresh = new System.Runtime.Loader.AssemblyLoadContext("Fresh", true);   // the game's code loaded anew, as a new process starts it
            // A fresh copy of the assembly gives the static locationKeys its first initialization,
            // with the default save id and no earlier test's changes.
            var location = fresh.LoadFromAssemblyPath(typeof(SaveController).Assembly.Location).GetType(typeof(SaveController).FullName).GetField("locationKeys").GetValue(null);
            Assert.EndsWith("/Location99", (string)location.GetType().GetField("FilePath").GetValue(location));   // the buildings' file in the keys' default slot
            // The load context was created collectible, so it can be unloaded once the path has
            // been read.
            fresh.Unload();
            var db = Scene();
            var save = new GameObject("SaveController").AddComponent<SaveController>();
            // The key goes to the current global slot, which the restart below reads as slot 99.
            SaveController.WriteKey("DayCycle", 0.25f, SaveController.GlobalSaveId);
            db.AddInventoryRecords(new List<InventoryRecord> { new InventoryRecord(14000002, 4) });
            save.IsSessionSaved = true;
            Engine.Pause(true);     // to the background, where the app is killed: SaveAll writes the game database

            Engine.Quit();
            Engine.Reset();
            // Set to 99, the slot default read through the fresh copy above, since the reset is
            // followed by this explicit assignment.
            SaveController.GlobalSaveId = 99;
            // Clearing the cached game tables makes CountOf read what the pause wrote to disk.
            DataBaseManager.DropGamaDataCache();
            Assert.Equal(0.25f, SaveController.GetKey<float>("DayCycle", 99));
            Assert.Equal(4, CountOf(14000002));
        }

        [Fact]
        public void SwitchingSlotStartsANewGameAndKeepsTheOtherSlot()
        {
            var db = Scene();
            new GameObject("GlobalGameManager").AddComponent<GlobalGameManager>();
            var servers = new GameObject("Servers");
            // The object is made inactive before the controller is added, so Unity does not run
            // its Awake or OnEnable. Only SetServer drives it.
            servers.SetActive(false);
            var chooser = servers.AddComponent<ServerChooseUIController>();

            chooser.SetServer(1);
            Assert.True(GlobalGameManager.IsNewGame);
            SaveController.WriteKey("DayCycle", 0.5f, 1);
            db.AddInventoryRecords(new List<InventoryRecord> { new InventoryRecord(14000002, 4) });
            // Slot 1's inventory is written to its database before the switch.
            DataBaseManager.Write();

            chooser.SetServer(2);
            Assert.True(GlobalGameManager.IsNewGame);
            Assert.False(SaveController.HasKey("DayCycle", 2));
            Assert.Empty(DataBaseManager.GameDataBase.GetRecords<InventoryRecord, InventoryRecord>(r => r.Count > 0));
            // Each slot has its own database file, named with the slot number in front.
            Assert.True(File.Exists(Path.Combine(DataPath, "2AndroidGameUltimate.db")));

            chooser.SetServer(1);
            // Switching back finds slot 1's saves, so it is no longer a new game, and its key and
            // inventory return.
            Assert.False(GlobalGameManager.IsNewGame);
            Assert.Equal(0.5f, SaveController.GetKey<float>("DayCycle", 1));
            Assert.Equal(4, CountOf(14000002));
        }

        [Fact]
        public void InventoryMergesStacksAndDropsWhatPassesTheSlotLimit()
        {
            var db = Scene();
            var equip = new GameObject("Player").AddComponent<PlayerEquipManager>();
            // Two adds of one id merge into a stack of 5 that takes a single slot.
            db.AddInventoryRecords(new List<InventoryRecord> { new InventoryRecord(14000002, 2) });
            db.AddInventoryRecords(new List<InventoryRecord> { new InventoryRecord(14000002, 3) });
            Assert.Equal(5, CountOf(14000002));
            Assert.Equal(1, db.TotalInventorySlots());

            Wallet.AddCurrency("SLOT", 1);      // 10 + 1 bought slot
            // With 11 slots and 1 used, ten of the twelve fit. The last two, 19000111 and
            // 19000112, come back as lost and are not stored.
            var lost = db.AddInventoryRecords(Enumerable.Range(1, 12).Select(i => new InventoryRecord(19000100 + i, 1)).ToList());
            Assert.Equal(new[] { 19000112, 19000111 }, lost.Select(r => r.Id).OrderByDescending(id => id));
            Assert.Equal(0, CountOf(19000112));

            equip.Equip(new InventoryRecord(12000001, 1));     // armour with 5 bonus slots
            // Copy keeps EquipedCount, here 1.
            Assert.Equal(1, new InventoryRecord(12000001, 1) { EquipedCount = 1 }.Copy().EquipedCount);
            // The armour raises the limit to 16, and 11 slots are used. Of six new items five fit,
            // and 19000125 is lost, leaving 16 in use.
            lost = db.AddInventoryRecords(Enumerable.Range(20, 6).Select(i => new InventoryRecord(19000100 + i, 1)).ToList());
            Assert.Equal(new[] { 19000125 }, lost.Select(r => r.Id));
            Assert.Equal(16, db.TotalInventorySlots());
        }

        [Fact]
        public void ItemsAreFoundByIdNameAndTypeInThePackagedBalance()
        {
            Assert.Equal("StoneAxe", DataBaseManager.IdToName(13000001));
            Assert.Equal(14000002, DataBaseManager.NameToId("Berries x2"));
            // An unknown name gives -1 instead of throwing.
            Assert.Equal(-1, DataBaseManager.NameToId("Unobtainium"));
            Assert.Equal(ItemTypes.Weapon, DataBaseManager.IdToType(13000001));
            Assert.Equal(ItemTypes.Armour, 12000001.ToItemType());
            Assert.Equal("Wooden/WoodenWall", DataBaseManager.GetResourcesPath("WoodenWall"));

            int id = 13000001;
            // A captured local id in the predicate, as in the balance test above, but read from
            // the packaged balance database.
            var axe = DataBaseManager.BalanceDataBase.GetRecord<Weapon, UltimateData>(x => x.Id == id);
            Assert.Equal((AttackType.Melee, EquipReference.Weapon, 10f), (axe.AttackType, axe.EquipReference, axe.Damage));
            var canEquip = HelperUtils.GetCanEquipItemsID();
            // Armour and weapon ids are equippable; the berries id is not.
            Assert.True(canEquip.Contains(12000001) && canEquip.Contains(13000001) && !canEquip.Contains(14000002));
            Assert.True(File.Exists(Path.Combine(DataPath, "BalanceUltimate.db")));   // copied from StreamingAssets on first use
        }

        [Fact]
        public void PickingUpLootRollsDropsIntoTheInventoryAndSpillsTheRestIntoASack()
        {
            var db = Scene();
            // The Sack prefab loaded from Resources gets a DropBase, so any sack spawned from it
            // can hold the spilled items.
            Resources.Load<GameObject>("Items/Sack").AddComponent<DropBase>();
            DropBase Source(string name)
            {
                // Each source gets a " (1)" suffix on its name and a child collider.
                var go = new GameObject(name + " (1)");
                new GameObject("Collider").AddComponent<BoxCollider>().transform.SetParent(go.transform);
                var drop = go.AddComponent<DropBase>();
                // InitOnStart lets the drop set itself up during the engine frame below, before
                // Use is called.
                drop.InitOnStart = true;
                drop.IsPickupAble = true;
                return drop;
            }
            // Nine single items leave one free slot of the ten.
            db.AddInventoryRecords(Enumerable.Range(1, 9).Select(i => new InventoryRecord(19000100 + i, 1)).ToList());
            var tree = Source("Tree");
            var bush = Source("Bush");
            Engine.Frame();

            tree.Use();         // Wood x3 (chance 1) takes the 10th slot, Stone (chance 0) never drops
            Assert.Equal((3, 0), (CountOf(19000001), CountOf(19000002)));
            Assert.False(tree.gameObject.activeSelf);

            bush.Use();         // Berries x2 find no slot
            Assert.Equal(0, CountOf(14000002));
            // The spilled items appear in a new object whose name starts with "Sack". It holds the
            // berries stack unchanged and can be picked up.
            var sack = Object.FindObjectsOfType<DropBase>().Single(d => d.name.StartsWith("Sack"));
            Assert.Equal((14000002, 2), (sack.items.Single().record.Id, sack.items.Single().record.Count));
            Assert.True(sack.IsPickupAble);
            // The full inventory is also reported through the TipText created in Scene.
            Assert.Equal("Inventory is full!", Object.FindObjectsOfType<Text>().Single(t => t.name == "TipText").text);
        }
    }
}
