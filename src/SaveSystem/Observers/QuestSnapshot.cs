/*
 * Captures quest save data: the completed IDs, each active quest plus every completed quest that
 * is not already active, and a state for each stored quest keyed by ID.
 */
using Core.QuestSystem;
using Core.QuestSystem.Configuration;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SaveSystem.Observers
{
    public class QuestSnapshot : AbstractSnapshot
    {
        public HashSet<int> CompletedQuests;
        public List<QuestConfig> Quests;
        public Dictionary<int, QuestState> QuestStates;

        /// <summary>
        /// Used by Json.NET on load, after which the fields are set from the JSON.
        /// </summary>
        [JsonConstructor]
        public QuestSnapshot()
        {
        }

        public QuestSnapshot(QuestTracker tracker, QuestGameManager questManager)
        {
            CompletedQuests = new HashSet<int>(tracker.CompletedQuests);
            Quests = new List<QuestConfig>();
            QuestStates = new Dictionary<int, QuestState>();
            foreach (var quest in questManager.ActiveQuests)
            {
                Quests.Add(quest);
                QuestStates.Add(quest.ID, quest.State);
            }
            foreach (var questID in tracker.CompletedQuests)
            {
                var quest = tracker.GetQuest(questID);
                // List.Contains uses the type's Equals. Skipping a quest that is already listed
                // keeps QuestStates.Add from throwing on a duplicate ID.
                if (!Quests.Contains(quest))
                {
                    Quests.Add(quest);
                    QuestStates.Add(quest.ID, quest.State);
                }
            }
        }

        public override string GetData()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
