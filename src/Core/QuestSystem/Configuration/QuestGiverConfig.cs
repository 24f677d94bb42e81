/*
 * Ties a quest ID to named boolean triggers, read from the quest-giver JSON.
 */
using System.Collections.Generic;

namespace Core.QuestSystem.Configuration
{
    public class QuestGiverConfig
    {
        public int QuestID;
        public Dictionary<string, bool> Triggers;
    }
}
