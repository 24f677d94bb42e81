/*
 * Completes a condition when an "OpenMenu" event arrives and the aggregator's stored value for
 * that event equals the configured menu "Name". The signal carries only the event name, so the
 * menu name is fetched from the aggregator after the signal arrives.
 */
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class OpenMenuQuestObserver : QuestAbstractObserver
    {
        private EventAggregatorSignal _signal;
        private EventAggregator _aggregator;
        private string _menuName;

        [Inject]
        void Construct(EventAggregatorSignal signal, EventAggregator aggregator)
        {
            _signal = signal;
            _aggregator = aggregator;
            _signal.Listen(OnEventRecieved);
        }

        void OnDisable()
        {
            _signal.Unlisten(OnEventRecieved);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            // A missing "Name" falls back to string.Empty, and that fallback is stored back into
            // AdditionalData.
            _menuName = GetAdditionalValue("Name", string.Empty);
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

        /// <summary>
        /// Runs for every aggregator event, but only "OpenMenu" is considered.
        /// </summary>
        private void OnEventRecieved(string action)
        {
            if (action != "OpenMenu")
                return;
            var reciveMenuName = _aggregator.GetEventValue(action);
            // An exact, case-sensitive string comparison decides the match.
            if (reciveMenuName != _menuName)
                return;
            UpdateQuestState();
        }
    }
}
