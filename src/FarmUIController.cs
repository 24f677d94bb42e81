// The farm panel of the inventory tab: one slot (a farm plot or an animal to tame) that takes an item
// of its category from the inventory ("Seeds": feed items named *Seed*, "AnimalFeed": any feed item).
// The slot holds the first fitting record of the inventory; its click moves that item into the slot: one is taken from
// the inventory and OnItemMoved raised.
using System;
using System.Linq;
using Game.DataBase;
using UnityEngine;

namespace GALMEZA.Game.Farm.UI
{
    public class FarmUIController : UIController
    {
        public const string SEEDS = "Seeds";

        [SerializeField]
        private SimpleUISlot _slot;

        public static event Action OnItemMoved;

        public string Category { get; private set; }
        public bool CanPlace { get; private set; }

        public void Initialize(string category)
        {
            Category = category;
        }

        public InventoryRecord[] Items
        {
            get { return DataBaseManager.GameDataBase.GetCachedTableOrCreate<InventoryRecord>().Where(x => x.Count > 0 && Fits(x.Id)).ToArray(); }
        }

        public bool Fits(int id)
        {
            if (DataBaseManager.IdToType(id) != ItemTypes.Feed)
                return false;
            return Category != SEEDS || (DataBaseManager.IdToName(id) ?? string.Empty).Contains("Seed");
        }

        public void SpawnSlot(bool canPlace)
        {
            CanPlace = canPlace;
            if (!_slot) return;
            _slot.SetInteractable(canPlace);
            _slot.SetCallback(Items.FirstOrDefault(), record => MoveItem(record as InventoryRecord));
        }

        public void MoveItem(InventoryRecord record)
        {
            if (!CanPlace || record == null || record.Count <= 0 || !Fits(record.Id))
                return;

            record.Count--;
            if (record.Count <= 0)
                DataBaseManager.Instance.RemoveInventoryRecord(record);

            SpawnSlot(false);
            if (OnItemMoved != null) OnItemMoved();
        }
    }
}
