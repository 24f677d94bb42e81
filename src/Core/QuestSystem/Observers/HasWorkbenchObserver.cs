/*
 * Completes a condition once the event aggregator reports that a workbench of a given type and
 * level was added. The expected event name is built from the first object ID and the "Level"
 * entry. The observer both listens for that name and checks whether the aggregator has already
 * received it, so a workbench added before the quest started still counts.
 */
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.Observers
{
    public class HasWorkbenchObserver : QuestAbstractObserver
    {
        private EventAggregatorSignal _signal;
        private EventAggregator _eventAggregator;
        private int _workbenchType;
        private int _workbenchLevel;
        private string _targetEvent;

        [Inject]
        void Construct(EventAggregatorSignal signal, EventAggregator eventAggr)
        {
            _signal = signal;
            _eventAggregator = eventAggr;
            _signal.Listen(OnEventRecieved);
        }

        public override void SetObservableQuest(QuestUnit quest, QuestCondition condition)
        {
            base.SetObservableQuest(quest, condition);
            // Only the first object ID is used. An empty list throws here, and so does a missing
            // "Level" entry on the next line.
            _workbenchType = condition.ObjectIDs[0];
            _workbenchLevel = int.Parse(condition.AdditionalData["Level"]);
            // Example: type 3 at level 2 yields "AddWorkbench3|2", which must match the
            // aggregator's event name exactly.
            _targetEvent = $"{"AddWorkbench"}{_workbenchType}|{_workbenchLevel}";
            SetInitialProgress();
            // This replay covers events raised before this observer subscribed, and it goes
            // through the same name check as live events.
            if (_eventAggregator.IsEventRecived(_targetEvent))
                OnEventRecieved(_targetEvent);
        }

        void OnDisable()
        {
            _signal.Unlisten(OnEventRecieved);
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

        private void OnEventRecieved(string action)
        {
            if (action != _targetEvent)
                return;
            UpdateQuestState();
        }
    }
}
