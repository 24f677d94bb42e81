/*
 * Counts "use item" inventory events for the condition's target IDs and completes the condition
 * when the configured "Count" uses have happened. Here "Count" defaults to 1, so a condition
 * without it finishes on the first matching use. The tally is kept under the fixed key "o_use" in
 * AdditionalData.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class UseQuestObserver : QuestAbstractObserver
    {
        private InventorySignal _invSignal;
        private List<int> _targetObjectID;
        private int _useTargetCount;

        [Inject]
        void Construct(InventorySignal signal)
        {
            _invSignal = signal;
            _invSignal.Listen(OnInventoryHandler);
        }

        void OnDisable()
        {
            _invSignal.Unlisten(OnInventoryHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _targetObjectID = condition.ObjectIDs;
            _useTargetCount = int.Parse(GetAdditionalValue("Count", "1"));
            SetInitialProgress();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            WriteProgress($"{0}/{_useTargetCount}");
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            var key = "o_use";
            // Example: with target 3 and "o_use" at 2, this stores 3 and then writes "3/3", 1 and
            // c_complete.
            var value = int.Parse(GetAdditionalValue(key, "0")) + 1;
            WritePair(key, value.ToString());
            WriteProgress($"{value}/{_useTargetCount}");
            WriteProgressPercent((float)value / _useTargetCount);
            if (value >= _useTargetCount)
            {
                WritePair("c_complete", "1");
            }
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnInventoryHandler(string action, string id, string value)
        {
            // The value argument is ignored, so each matching event counts as exactly one use.
            if (action != EventConstants.Inventory.USE_ITEM)
                return;
            if (!_targetObjectID.Contains(int.Parse(id)))
                return;
            UpdateQuestState();
        }
    }
}
