/*
 * Completes a condition in one step when the inventory signal reports an "EquipItem" action for
 * one of the condition's object IDs. Zenject's Construct subscribes to the signal, and the
 * factory's SetObservableQuest call stores the IDs and writes the base 0/1 progress. A matching
 * event then writes 1/1, percent 1 and the c_complete flag before asking the quest to re-evaluate.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class EquipQuestObserver : QuestAbstractObserver
    {
        private InventorySignal _invSignal;
        private List<int> _targetID;

        [Inject]
        void Construct(InventorySignal signal)
        {
            _invSignal = signal;
            _invSignal.Listen(OnInventoryHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _targetID = condition.ObjectIDs;
            SetInitialProgress();
        }

        void OnDisable()
        {
            _invSignal.Unlisten(OnInventoryHandler);
        }

        protected override void UpdateQuestState()
        {
            // These guards keep a repeated equip from writing again or re-triggering
            // UpdateProgress once the quest or this condition is done.
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            WriteProgress($"{1}/{1}");
            WriteProgressPercent(1);
            WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                 _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnInventoryHandler(string action, string id, string value)
        {
            if (action != "EquipItem")
                return;
            if (!_targetID.Contains(int.Parse(id)))
                return;
            UpdateQuestState();
        }
    }
}
