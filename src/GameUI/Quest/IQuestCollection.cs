// The quests one tab of the quest panel lists.
using System.Collections.Generic;

using Core.QuestSystem;

namespace GameUI.Quest
{
    public interface IQuestCollection
    {
        List<QuestUnit> GetCollection();
    }
}
