// Gives its quest once the events of its Triggers marked true were reported to the EventAggregator
// and those marked false were not.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.QuestSystem.Configuration;
using Zenject;

namespace Core.QuestSystem.QuestGivers
{
    public class AutoQuestGiver
    {
        private readonly EventAggregator _aggregator;
        private readonly EventAggregatorSignal _signal;
        private readonly Action<int> _giveQuest;

        public Dictionary<string, bool> Triggers { get; private set; }
        public int QuestID { get; private set; }

        public AutoQuestGiver(QuestGiverConfig config, EventAggregator aggregator, EventAggregatorSignal signal, Action<int> giveQuest)
        {
            Triggers = config.Triggers ?? new Dictionary<string, bool>();
            QuestID = config.QuestID;
            _aggregator = aggregator;
            _signal = signal;
            _giveQuest = giveQuest;
            _signal.Listen(OnEventRecieved);
        }

        /// <summary>Gives the quest (once) if the triggers hold now.</summary>
        public void Check()
        {
            if (!Triggers.All(t => _aggregator.IsEventRecived(t.Key) == t.Value))
                return;
            Stop();
            _giveQuest(QuestID);
        }

        public void Stop()
        {
            _signal.Unlisten(OnEventRecieved);
        }

        private void OnEventRecieved(string eventName)
        {
            if (Triggers.ContainsKey(eventName))
                Check();
        }
    }
}
