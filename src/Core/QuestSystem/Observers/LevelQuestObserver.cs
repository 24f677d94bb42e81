/*
 * Completes a condition when the player's level reaches the configured "Level". It listens to
 * player signals for GET_LEVEL. It also replays the aggregator's last stored GET_LEVEL value
 * during SetObservableQuest, so a level reached earlier is caught without a new signal.
 */
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class LevelQuestObserver : QuestAbstractObserver
    {
        private PlayerSignal _playerSignal;
        private EventAggregator _aggregator;
        private int _targetLevel;

        [Inject]
        void Construct(PlayerSignal signal, EventAggregator aggregator)
        {
            _playerSignal = signal;
            _aggregator = aggregator;
            _playerSignal.Listen(OnPlayerActionHandler);
        }

        void OnDisable()
        {
            _playerSignal.Unlisten(OnPlayerActionHandler);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            // A missing "Level" defaults to 0, which any parsed level meets.
            _targetLevel = int.Parse(GetAdditionalValue("Level", "0"));
            SetInitialProgress();
            OnPlayerActionHandler(EventConstants.Player.GET_LEVEL, _aggregator.GetEventValue(EventConstants.Player.GET_LEVEL));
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

        private void OnPlayerActionHandler(string action, string value)
        {
            if (action != EventConstants.Player.GET_LEVEL)
                return;
            // Example: with target 5, a value of "4" returns here, while "5" or higher completes.
            // A value that int.Parse cannot read throws, and that includes the replayed aggregator
            // value.
            if (int.Parse(value) < _targetLevel)
                return;
            UpdateQuestState();
        }
    }
}
