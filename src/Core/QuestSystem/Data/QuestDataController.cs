/*
 * MonoBehaviour that receives its data service through Zenject method injection and loads at once.
 * The loaded collections land in its public fields, which the service fills by reference.
 */
using System.Collections.ObjectModel;
using System;
using Zenject;
using UnityEngine;
using Core.QuestSystem.Configuration;

namespace Core.QuestSystem.Data
{
    public class QuestDataController : MonoBehaviour
    {
        public ReadOnlyCollection<QuestConfig> Configuration;
        public ReadOnlyCollection<QuestGiverConfig> QuestGivers;
        public event Action OnConfigsLoaded;

        private IDataService _dataService;

        [Inject]
        void Construct(IDataService service)
        {
            _dataService = service;
            Load();
        }

        public void Load()
        {
            if (_dataService == null)
            {
                return;
            }
            // If the service calls back before returning, as a synchronous loader does,
            // OnConfigsLoaded fires during injection, before any subscriber that attaches later.
            _dataService.Load(ref Configuration, ref QuestGivers, RaiseOnConfigsLoaded);
        }

        private void RaiseOnConfigsLoaded()
        {
            OnConfigsLoaded?.Invoke();
        }
    }
}
