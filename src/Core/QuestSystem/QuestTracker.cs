// Every quest by ID (built once from QuestDataController's configs), the completed ones, and the givers.
using System.Collections.Generic;
using System.Linq;
using Core.QuestSystem.Data;
using Core.QuestSystem.QuestGivers;
using UnityEngine;
using Zenject;

namespace Core.QuestSystem
{
    public class QuestTracker : MonoBehaviour
    {
        [Inject]
        private QuestDataController _dataController;
        [Inject]
        private QuestBuilder _builder;
        [Inject]
        private DiContainer _container;

        /// <summary>
        /// Cache of built quests: a QuestUnit is built on the first GetQuest for its ID, and the
        /// same instance is returned after that, so progress written to it is kept between calls.
        /// </summary>
        private readonly Dictionary<int, QuestUnit> _quests = new Dictionary<int, QuestUnit>();
        /// <summary>
        /// Givers are keyed by the QuestID of their config, so a later config with the same QuestID
        /// overwrites the earlier entry in this dictionary.
        /// </summary>
        private readonly Dictionary<int, AutoQuestGiver> _givers = new Dictionary<int, AutoQuestGiver>();
        private readonly HashSet<int> _completedQuests = new HashSet<int>();

        /// <summary>
        /// Returns the live set itself, so callers see IDs added later by AddQuestToComplete.
        /// </summary>
        public IEnumerable<int> CompletedQuests { get { return _completedQuests; } }

        /// <summary>The givers start after the scene is set up, when the saved quests and events are loaded.</summary>
        private void Start()
        {
            // The aggregator and signal are resolved once and shared by every giver made below.
            var aggregator = _container.Resolve<EventAggregator>();
            var signal = _container.Resolve<EventAggregatorSignal>();
            foreach (var config in _dataController.QuestGivers)
            {
                // GiveQuest is handed to each giver as its callback, and Check runs right after
                // the giver is stored.
                var giver = new AutoQuestGiver(config, aggregator, signal, GiveQuest);
                _givers[config.QuestID] = giver;
                giver.Check();
            }
        }

        private void OnDestroy()
        {
            // Every giver created in Start is stopped here.
            foreach (var giver in _givers.Values)
            {
                giver.Stop();
            }
        }

        public QuestUnit GetQuest(int id)
        {
            QuestUnit quest;
            if (_quests.TryGetValue(id, out quest))
                return quest;
            // On a cache miss the configuration list is searched in order and the first config
            // with the ID wins. An unknown ID returns null and caches nothing, so it is searched
            // again next time.
            var config = _dataController.Configuration.FirstOrDefault(c => c.ID == id);
            if (config == null)
                return null;
            quest = _builder.GetQuest(config);
            // Add cannot collide because the TryGetValue above just missed.
            _quests.Add(id, quest);
            return quest;
        }

        public bool IsComplete(int id)
        {
            return _completedQuests.Contains(id);
        }

        public object GetGiver(int id)
        {
            AutoQuestGiver giver;
            return _givers.TryGetValue(id, out giver) ? giver : null;
        }

        public void AddQuestToComplete(int id)
        {
            // A HashSet ignores duplicates, so marking the same ID twice is harmless.
            _completedQuests.Add(id);
        }

        /// <summary>Adds a quest to the active ones unless it was already completed.</summary>
        public void GiveQuest(int id)
        {
            if (IsComplete(id))
                return;
            // The completed check runs first, so a completed quest is never built or added. For an
            // ID with no config, GetQuest yields null and AddQuest receives that null.
            _container.Resolve<QuestGameManager>().AddQuest(GetQuest(id));
        }
    }
}
