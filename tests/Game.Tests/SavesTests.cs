using System.Collections;
using System.IO;
using System.Linq;
using Game.DataBase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section B: the save file, the tamper-checked prefs and the SQLite databases, as the game's scripts call them.</summary>
    public class SavesTests : GameTest
    {
        [Fact]
        public void SaveSlotFileKeepsKeysAcrossSessions()
        {
            string file = Path.Combine(Application.persistentDataPath, "SaveSlot1");
            var slot = new BinSaveToFile(file);
            slot.SetKey("Gold", 120);
            slot.SetKey("Name", "Robinson");
            slot.SetKey("Gold", 150);
            slot.WriteAll();

            var next = new BinSaveToFile(file);
            Assert.Equal(150, next.GetKey("Gold"));
            Assert.Equal("Robinson", next.GetKey("Name"));
            next.DeleteKey("Name");
            next.WriteAll();
            Assert.False(new BinSaveToFile(file).HasKey("Name"));
        }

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

            PlayerPrefs.SetInt("Level", 99);
            PlayerPrefs.SetString("Player", "Cheater");
            PlayerPrefs.SetFloat("Exp", 1000f);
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
                db.Execute("create table UltimateData(Id integer, PropertyName varchar, Value varchar, Type varchar)");
                foreach (var row in new[] { "13000001,Name,Berry", "13000001,FoodRegen,5", "13000001,EnergyRegen,0.5", "13000002,Name,Fish", "12000001,Name,Axe" })
                {
                    var v = row.Split(',');
                    db.Execute("insert into UltimateData values (?, ?, ?, 'String')", int.Parse(v[0]), v[1], v[2]);
                }
            }
            var balance = new UltimateDataService("BalanceUltimate.db");
            int id = 13000001;

            var food = balance.GetRecords<Food, UltimateData>(x => x.Id == id).Single();

            Assert.Equal(("Berry", 5, 0.5f), (food.Name, food.FoodRegen, food.EnergyRegen));
            Assert.Equal(new[] { "Berry", "Fish" }, balance.GetCachedTableOrCreate<Food>().Select(f => f.Name));
        }

        [Fact]
        public void GameDbWritesInventoryAndReadsItBackAfterReopening()
        {
            // No game DB yet: the first open copies the (absent) packaged one and starts empty.
            var game = new UltimateDataService("1AndroidGameUltimate.db");
            System.Func<InventoryRecord, InventoryRecord, bool> sameId = (a, b) => a.Id == b.Id;
            System.Func<InventoryRecord, InventoryRecord, InventoryRecord> merge = (a, b) => a + b;
            game.AddRecords(new[] { new InventoryRecord(13000001, 2) { Name = "Berry" }, new InventoryRecord(12000001, 1) }, sameId, merge);
            game.AddRecords(new[] { new InventoryRecord(13000001, 3) }, sameId, merge);
            game.Write(game.GetCachedTableOrCreate<InventoryRecord>());
            game.CloseConnection();

            var reopened = new UltimateDataService("1AndroidGameUltimate.db");
            var rows = reopened.GetCachedTableOrCreate<InventoryRecord>();
            Assert.Equal(new[] { (12000001, 1), (13000001, 5) }, rows.Select(r => (r.Id, r.Count)).OrderBy(r => r.Id));
            reopened.RemoveRecord(rows.Single(r => r.Id == 12000001));
            reopened.Write(reopened.GetCachedTableOrCreate<InventoryRecord>());
            reopened.CloseConnection();

            Assert.Equal(new[] { 13000001 }, new UltimateDataService("1AndroidGameUltimate.db").GetCachedTableOrCreate<InventoryRecord>().Select(r => r.Id));
        }
    }
}
