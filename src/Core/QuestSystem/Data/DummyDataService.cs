/*
 * Loads quest and quest-giver definitions synchronously from two Resources text assets. It hands
 * them back through ref parameters, then invokes the completion callback before returning.
 */
using System.Collections.ObjectModel;
using System;
using Core.QuestSystem.Configuration;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;

namespace Core.QuestSystem.Data
{
    public class DummyDataService : IDataService
    {
        private string _resPath = string.Empty;
        private string _questGiversPath = string.Empty;

        /// <summary>
        /// Expects at least two paths, index 0 for quests and index 1 for quest givers; a shorter
        /// list throws ArgumentOutOfRangeException.
        /// </summary>
        public DummyDataService(List<string> resourcesPath)
        {
            _resPath = resourcesPath[0];
            _questGiversPath = resourcesPath[1];
        }

        public void Load(ref ReadOnlyCollection<QuestConfig> configurationList, ref ReadOnlyCollection<QuestGiverConfig> questGivers, Action completeCallback)
        {
            var ta = Resources.Load<TextAsset>(_resPath);
            List<QuestConfig> config = null;
            // A missing asset leaves ta null and throws here; JSON that is literally null yields a
            // null list, which the ReadOnlyCollection constructor rejects.
            config = JsonConvert.DeserializeObject<List<QuestConfig>>(ta.text);
            configurationList = new ReadOnlyCollection<QuestConfig>(config);

            ta = Resources.Load<TextAsset>(_questGiversPath);
            List<QuestGiverConfig> giverConfig = null;
            giverConfig = JsonConvert.DeserializeObject<List<QuestGiverConfig>>(ta.text);
            questGivers = new ReadOnlyCollection<QuestGiverConfig>(giverConfig);
            completeCallback?.Invoke();
        }
    }
}
