// A reward of inventory items; value = {"Id": item id, "Count": count}.
using Game.DataBase;
using GALMEZA.Patterns;
using Newtonsoft.Json.Linq;

namespace Core.QuestSystem.Rewards
{
    public class ItemReward : RewardItem
    {
        public const string TYPE = "Item";

        private readonly int _id;
        private readonly int _count;

        public ItemReward(object value)
        {
            RewardType = TYPE;
            _value = value;
            var data = JToken.FromObject(value);
            // Both entries are required; a missing "Id" or "Count" makes its int cast throw here,
            // at construction.
            _id = (int)data["Id"];
            _count = (int)data["Count"];
        }

        public override string GetInfo() { return _count.ToString(); }

        /// <summary>
        /// The sprite key is the item's name as DataBaseManager maps the id.
        /// </summary>
        public override string GetSprite() { return DataBaseManager.IdToName(_id); }

        public override void ApplyReward()
        {
            // One inventory record carries the whole count, and the applied flag is set only after
            // this call returns.
            Singleton<DataBaseManager>.Instance.AddInventoryRecordNoLimit(new InventoryRecord { Id = _id, Count = _count });
            IsRewardApplied = true;
        }
    }
}
