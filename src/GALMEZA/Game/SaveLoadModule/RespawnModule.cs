/*
 * Records and restores when a saved object may reappear. Save writes the current game time plus
 * RespawnTime under the key of scene name plus handler id. Load reads that key and either despawns
 * the object or clears the key. Both return early while the id is zero, so an id must first come
 * from InitializeRespawn, InitializeHandler or the HandlerId setter.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.SaveLoadModule {
    public class RespawnModule : InstanceSave, IRespawnable {
        [SerializeField]
        float _respawnTime;

        public bool _respawn;

        public bool Respawn {
            get {
                return _respawn;
            }

            set {
                _respawn = value;
            }
        }

        public float RespawnTime {
            get {
                return _respawnTime;
            }

            set {
                _respawnTime = value;
            }
        }

        public void InitializeRespawn() {
            InitializeHandler();
            // Any positive respawn time enables respawning, while zero or a negative value keeps
            // the object gone once it is saved.
            Respawn = RespawnTime > 0;
        }

        public void Save(int saveId) {
            if (_handlerId == 0) {
                Debug.LogWarning("Save Not Initialized "+gameObject.name);
                return;
            }
            Debug.LogError ("[RespawnModule] -> Save "+gameObject.name + _handlerId);
            SaveController.WriteKey(Scene + _handlerId, TimeManager.CurrentDateTime.AddSeconds(RespawnTime).ToString(), saveId);
        }

        public void Load(int saveId) {
            if (_handlerId == 0 || String.IsNullOrEmpty(Scene)) {
                Debug.LogError ("[RespawnModule] InstanceID:  Not Initialized");
                return;
            }
            var key = SaveController.GetKey<String>(Scene + _handlerId, saveId);

            // A missing key means nothing was recorded, so the object is left as it is.
            if (String.IsNullOrEmpty(key)) {
                return;
            }

            // Not Respawned (Day/N)
            if (!Respawn) {
                SmartPool.Instance.Despawn(gameObject);
                return;
            }

            var keyTime = DateTime.Parse(key);

            // Example: with a key of 12:00, a current time of 11:59 or 12:00 despawns the object,
            // while 12:01 deletes the key and the object stays.
            if (DateTime.Compare(TimeManager.CurrentDateTime, keyTime) <= 0) {
                Debug.Log("[RespawnModule] -> Despawned: " + TimeManager.CurrentDateTime+keyTime.ToString()+ "   "+ Scene + _handlerId + "  "+saveId);
                
                if (SmartPool.HasInstance) {
                    SmartPool.Instance.Despawn(gameObject);
                }
            }
            else {
                Debug.Log("[RespawnModule] -> Respawned: " + Scene + _handlerId + saveId);
                SaveController.DeleteKey(Scene + _handlerId, saveId);
            }
        }
    }
}
