/*
 * Completes a condition on any "Sleep" player action by writing 1/1, percent 1 and c_complete and
 * then asking the quest to recompute progress. Progress starts at the base 0/1 written in
 * SetObservableQuest.
 */
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class SleepQuestObserver : QuestAbstractObserver
    {
        private PlayerSignal _playerSignal;

        [Inject]
        void Construct(PlayerSignal signal)
        {
            _playerSignal = signal;
            _playerSignal.Listen(OnPlayerActionHandler);
        }

        void OnDisable()
        {
            _playerSignal.Unlisten(OnPlayerActionHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            SetInitialProgress();
        }

        protected override void UpdateQuestState()
        {
            // Once the quest or condition is done, later sleeps change nothing.
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            WriteProgress($"{1}/{1}");
            WriteProgressPercent(1);
            WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }

        private void OnPlayerActionHandler(string action, string value)
        {
            // The signal value is ignored.
            if (action != "Sleep")
                return;
            UpdateQuestState();
        }
    }
}
