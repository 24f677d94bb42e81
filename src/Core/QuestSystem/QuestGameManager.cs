// The active quests. Each gets one observer per condition while it is active.
using System;
using System.Collections.Generic;
using Core.QuestSystem.Observers;
using UnityEngine;
using Zenject;

namespace Core.QuestSystem
{
    public class QuestGameManager : MonoBehaviour
    {
        public static event Action<QuestUnit> OnQuestAdded;
        public static event Action<QuestUnit> OnQuestRemoved;

        [Inject]
        private ObserverFactory _observerFactory;
        [Inject]
        private QuestTracker _tracker;

        private readonly List<QuestUnit> _activeQuests = new List<QuestUnit>();
        /// <summary>
        /// Holds the same quests as _activeQuests; AddQuest fills both and RemoveQuest clears both.
        /// </summary>
        private readonly Dictionary<QuestUnit, List<QuestAbstractObserver>> _observers = new Dictionary<QuestUnit, List<QuestAbstractObserver>>();

        public IList<QuestUnit> ActiveQuests { get { return _activeQuests; } }

        public void AddQuest(QuestUnit quest)
        {
            // Null and duplicate quests are ignored, so a quest never gets a second set of
            // observers.
            if (quest == null || _activeQuests.Contains(quest))
                return;
            _activeQuests.Add(quest);
            var observers = new List<QuestAbstractObserver>();
            _observers.Add(quest, observers);
            foreach (var condition in quest.Conditions)
            {
                // One observer per condition, parented under this manager so it shares the
                // manager's hierarchy until RemoveQuest destroys it.
                var observer = _observerFactory.GetObserver(condition, quest, $"Quest{quest.ID}_{condition.QuestAction}");
                observer.transform.SetParent(transform);
                observers.Add(observer);
            }
            OnQuestAdded?.Invoke(quest);
        }

        public void ApplyReward(QuestUnit quest)
        {
            // Only Complete quests pay out; the switch to RewardApplied makes a second call do
            // nothing.
            if (quest.State != QuestState.Complete)
                return;
            foreach (var reward in quest.Rewards)
            {
                reward?.ApplyReward();
            }
            quest.SetState(QuestState.RewardApplied);
        }

        public void RemoveQuest(QuestUnit quest)
        {
            // Remove returns false for an unknown quest, so _observers is never indexed with a
            // missing key.
            if (!_activeQuests.Remove(quest))
                return;
            foreach (var observer in _observers[quest])
            {
                Destroy(observer.gameObject);
            }
            _observers.Remove(quest);
            // The removed quest's ID is passed to the tracker as completed.
            _tracker.AddQuestToComplete(quest.ID);
            OnQuestRemoved?.Invoke(quest);
        }
    }
}
