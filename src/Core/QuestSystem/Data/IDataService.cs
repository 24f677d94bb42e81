// Source of the quest and quest-giver configurations.
using System;
using System.Collections.ObjectModel;
using Core.QuestSystem.Configuration;

namespace Core.QuestSystem.Data
{
    public interface IDataService
    {
        void Load(ref ReadOnlyCollection<QuestConfig> configurationList, ref ReadOnlyCollection<QuestGiverConfig> questGivers, Action completeCallback);
    }
}
