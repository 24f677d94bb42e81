/*
 * Loads the store sales from SaleConfig.txt in the data folder, a file the balance download brings
 * when the balance server lists it: once on Awake and again after each balance load, and hands
 * them on through OnLoadedConfig.
 */
using System;
using System.IO;
using UnityEngine;

namespace GALMEZA.StoreSale
{
    public class StoreSaleController : SingletonMonoBehaviour<StoreSaleController>
    {
        public const string CONFIG_NAME = "SaleConfig.txt";

        public event Action<SaleConfigStorage> OnLoadedConfig;

        private SaleConfigStorage _storage;

        protected override void OnAwake()
        {
            BalanceLoader.OnBalanceLoaded += OnBalanceLoaded;
            Load();
        }

        protected override void OnReleaseResource()
        {
            BalanceLoader.OnBalanceLoaded -= OnBalanceLoaded;
        }

        private void OnBalanceLoaded(bool connected)
        {
            Load();
        }

        private void Load()
        {
            var path = Path.Combine(Application.persistentDataPath, CONFIG_NAME);
            if (!File.Exists(path))
                return;

            _storage = JsonUtility.FromJson<SaleConfigStorage>(File.ReadAllText(path));
            if (OnLoadedConfig != null)
                OnLoadedConfig(_storage);
        }

        public SaleConfig GetFistConfig()
        {
            return _storage != null && _storage.Configs != null && _storage.Configs.Length > 0 ? _storage.Configs[0] : null;
        }
    }
}
