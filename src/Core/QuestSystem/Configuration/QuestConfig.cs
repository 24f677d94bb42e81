/*
 * Quest definition deserialized from the bundled JSON list; QuestBuilder later replaces its
 * Rewards with parsed reward objects.
 */
using System.Collections.Generic;
using Core.QuestSystem.Rewards;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.QuestSystem.Configuration
{
    public class QuestConfig
    {
        public int ID;
        public bool IsRepeatable;
        public List<RewardItem> Rewards = new List<RewardItem>();
        /// <summary>
        /// Has no default, so it stays null when the JSON omits it.
        /// </summary>
        public List<QuestCondition> Conditions;
		public Dictionary<string, string> AdditionalData = new Dictionary<string, string> {{"key","value"}};
        public Dictionary<string, string> LocalizationKeys = new Dictionary<string, string> {{"TITLE","NAME"}};
    }
}
