/*
 * Completes a condition when a "Tame" player action names one of the condition's beast IDs.
 * Zenject's Construct subscribes, and the factory's SetObservableQuest stores the IDs and writes
 * 0/1. A matching signal then writes 1/1 and c_complete, which happens only once because of the
 * completion guards.
 */
using System.Collections.Generic;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class TameQuestObserver : QuestAbstractObserver
    {
        private List<int> _beastTargetID;
        private PlayerSignal _playerSignal;

        [Inject]
        void Construct(PlayerSignal signal)
        {
            _playerSignal = signal;
            _playerSignal.Listen(OnPlayerSignalRecieved);
        }

        void OnDisable()
        {
            _playerSignal.Unlisten(OnPlayerSignalRecieved);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            _beastTargetID = condition.ObjectIDs;
            SetInitialProgress();
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            WriteProgress($"{1}/{1}");
            WriteProgressPercent(1);
            WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnPlayerSignalRecieved(string action, string value)
        {
            if (action != "Tame")
                return;
            // The signal value is parsed as the beast ID, and text that int.Parse cannot read
            // throws.
            if (!_beastTargetID.Contains(int.Parse(value)))
                return;
            UpdateQuestState();
        }
    }
}
