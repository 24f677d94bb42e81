/*
 * Tab source for active quests. It returns a new list copied from QuestGameManager.ActiveQuests,
 * so callers can keep or iterate it while the manager's collection changes.
 */
using System.Collections.Generic;

using Core.QuestSystem;

namespace GameUI.Quest
{
    public sealed class ActiveQuestCollection : IQuestCollection
    {
        private QuestGameManager _gameManager;

        public ActiveQuestCollection(QuestGameManager gameManager)
        {
            _gameManager = gameManager;
        }

        public List<QuestUnit> GetCollection()
        {
            var list = new List<QuestUnit>();
            foreach (var item in _gameManager.ActiveQuests)
            {
                list.Add(item);
            }
            return list;
        }
    }
}
