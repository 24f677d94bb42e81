/*
 * Marks a condition complete on any "Feed" player action, with no object filter.
 * SetInitialProgress replaces the base 0/1 with 1/1 and percent 1 before anything is fed.
 * Completion itself comes only from the c_complete flag written in UpdateQuestState.
 */
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class FeedQuestObserver : QuestAbstractObserver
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

        private void OnPlayerActionHandler(string action, string value)
        {
            // The value argument is ignored, so any Feed signal counts.
            if (action != "Feed")
                return;
            UpdateQuestState();
        }

        protected override void SetInitialProgress()
        {
            base.SetInitialProgress();
            WriteProgress($"{1}/{1}");
            WriteProgressPercent(1);
        }

        protected override void UpdateQuestState()
        {
            if (IsQuestCompleted() || IsConditionCompleted())
                return;
            WritePair("c_complete", "1");
            QuestHelper.Log("Update quest observer for quest{0} my observer type:{1}",
                                  _observableQuest.ID, _observableCondition.QuestAction);
            _observableQuest.UpdateProgress();
        }
    }
}
