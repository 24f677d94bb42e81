/*
 * Tab source for completed quests. The tracker stores completed quest ids, and each id is resolved
 * through GetQuest into a QuestUnit placed in a new list.
 */
using System.Collections.Generic;

using Core.QuestSystem;

namespace GameUI.Quest
{
    public sealed class CompletedQuestCollection : IQuestCollection
    {
        private QuestTracker _tracker;

        public CompletedQuestCollection(QuestTracker tracker)
        {
            _tracker = tracker;
        }
        public List<QuestUnit> GetCollection()
        {
            var list = new List<QuestUnit>();
            foreach (var item in _tracker.CompletedQuests)
            {
                list.Add(_tracker.GetQuest(item));
            }
            return list;
        }
    }
}
