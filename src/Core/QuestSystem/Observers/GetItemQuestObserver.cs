/*
 * Accumulates received item counts for a condition's target IDs, capped at the required "Count",
 * and flags the condition complete when the cap is hit. OnInventoryHandler filters "GetItem"
 * events by ID and positive amount, stashes the amount in _recievedCount, then calls
 * UpdateQuestState. That method adds the amount to the total stored in AdditionalData and resets
 * the stash. Because the handoff goes through a field, the amount must be set immediately before
 * the update call.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using UnityEngine;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class GetItemQuestObserver : QuestAbstractObserver
    {
        private List<int> _objectID;
        private int _targetCount;
        /// <summary>
        /// Amount from the latest matching event, consumed and reset to 0 by UpdateQuestState.
        /// </summary>
        private int _recievedCount;
        private InventorySignal _invSignal;

        [Inject]
        private void Construct(InventorySignal signal)
        {
            _invSignal = signal;
            _invSignal.Listen(OnInventoryHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _objectID = condition.ObjectIDs;
            // A missing "Count" defaults to 0, and GetAdditionalValue also writes that default
            // back into AdditionalData.
            _targetCount = int.Parse(GetAdditionalValue("Count", "0"));
            SetInitialProgress();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            WriteProgress($"{0}/{_targetCount}");
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            var key = $"o_getItem{_objectID}";
            var value = GetAdditionalValue(key, "0");
            var state = int.Parse(value);
            // Example: stored 4, received 3 and target 5 give Clamp(7, 0, 5) = 5, so progress
            // reads "5/5" and c_complete is written.
            state = Mathf.Clamp(state + _recievedCount, 0, _targetCount);
            _recievedCount = 0;
            WritePair(key, state.ToString());
            WriteProgress($"{state}/{_targetCount}");
            WriteProgressPercent((float)state / _targetCount);
            if (state >= _targetCount)
                WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnInventoryHandler(string action, string id, string count)
        {
            if (action != "GetItem")
                return;
            var objectId = int.Parse(id);
            if (!_objectID.Contains(objectId))
                return;
            var value = int.Parse(count);
            // Zero or negative amounts are ignored, so removals never lower the stored progress.
            if (value <= 0)
                return;
            _recievedCount = value;
            UpdateQuestState();
        }
    }

}
