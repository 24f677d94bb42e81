/*
 * Tracks how many of the target items the player currently holds by summing inventory database
 * records, not by counting events. SetObservableQuest reads the required "Count" and the IDs and
 * immediately runs UpdateQuestState, so items already owned count at once. Each later "GetItem"
 * inventory event for a target ID recomputes the total from scratch.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;
using UnityEngine;
using System.Linq;

namespace Core.QuestSystem.Observers
{
    public class HasItemQuestObserver : QuestAbstractObserver
    {
        private List<int> _targetID;
        private int _targetCount;
        private InventorySignal _signal;

        [Inject]
        private void Construct(InventorySignal signal)
        {
            _signal = signal;
            _signal.Listen(OnInventoryHandler);
        }

        private void OnDisable()
        {
            _signal.Unlisten(OnInventoryHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _targetCount = int.Parse(GetAdditionalValue("Count", "0"));
            _targetID = condition.ObjectIDs;
            // This runs in place of SetInitialProgress, so progress is written from real holdings
            // from the start.
            UpdateQuestState();
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            var key = $"o_hasItem{_targetID}";
            var value = GetAdditionalValue(key, "0");
            var state = int.Parse(value);
            var itemCount = 0;
            // Sums Count across every inventory record whose Id is in the target list, so holdings
            // of several target IDs add together.
            foreach (var item in DataBaseManager.GameDataBase.GetRecords<Game.DataBase.InventoryRecord, Game.DataBase.InventoryRecord>(x=>_targetID.Contains(x.Id)))
            {
                itemCount += item.Count;
            }
            // Example: holding 2 and 5 of two target items with target 6 gives Clamp(7, 0, 6) = 6,
            // which completes the condition.
            state = Mathf.Clamp(itemCount, 0, _targetCount);
            WritePair(key, state.ToString());
            WriteProgress($"{state}/{_targetCount}");
            WriteProgressPercent((float)state / _targetCount);
            if (state >= _targetCount)
                WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                 _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnInventoryHandler(string action, string itemID, string count)
        {
            // Only acquisitions trigger a recount; other inventory actions leave the stored figure
            // as it was.
            if (action != "GetItem")
                return;
            if (!_targetID.Contains(int.Parse(itemID)))
                return;
            UpdateQuestState();
        }
    }
}
