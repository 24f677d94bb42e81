/*
 * Scene pickup or resource source that grants items from a drop table. Initialize fills the table
 * from the balance database rows matching SourceName. Use rolls each entry through GetDrop and
 * hands the result to the inventory, spawning a sack for anything that does not fit, then saves
 * respawn state and despawns the object. Context menu entries build the table or respawn settings
 * from the GameObject name.
 */
using System.Linq;
using UnityEngine;
using GALMEZA.Patterns;
using GALMEZA.Game.Interact;
using System.Collections.Generic;
using Game.DataBase;
using GALMEZA.Game.SaveLoadModule;

namespace GameItems
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class DropBase : InteractableBase
    {
        /// <summary>
        /// Drop table: each entry pairs a record template with a rate compared against Random.value
        /// in GetDrop. Templates are copied when dropped and are not changed.
        /// </summary>
        [SerializeField, Space(10)]
        public PairInvenyoryRecordRate[] items = new PairInvenyoryRecordRate[0];
        [Space(15)]
        public bool IsPickupAble;
        public bool DontDestroyOnUse;
        public float PickupTime = 1f;
        public float ReuseTime;
        [SerializeField]
        private InteractionIcon _icon;
        public string _sourceName = string.Empty;
        private Collider _collider;

        [SerializeField]
        private GameObject pointer;
        /// <summary>
        /// When set, Start calls Initialize, which rebuilds items from the database and overwrites
        /// any table set in the Inspector.
        /// </summary>
        public bool InitOnStart;
        [SerializeField]
        private RespawnModule _respawnModule;

        public DropBase(params int[] id) { }

        public override bool CanInteract { get { return IsPickupAble; } }

        public override float InteractTime { get { return PickupTime; } }

        public override InteractionIcon Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }
        public override IconPath IconName { get { return IconPath.TakeIcon; } }

        /// <summary>
        /// Lazily caches the first Collider on this object or its children. Initialize dereferences
        /// it, so the object needs one.
        /// </summary>
        public Collider Collider {
            get {
                if(_collider == null)
                {
                    _collider = GetComponentInChildren<Collider>();
                }
                return _collider;
            }
        }

        public void Despawn()
        {
            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(this.gameObject);
        }

        public void SetPointer(GameObject pointer)
        {
            this.pointer = pointer;
        }
        public void DespawnPointer()
        {
            if (pointer == null)
                return;

            AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(pointer);
            pointer = null;
        }

        /// <summary>
        /// Only a respawn module already assigned in the Inspector is loaded here, whereas Use goes
        /// through the RespawnModule property, which may add one.
        /// </summary>
        void Start()
        {
            if (InitOnStart)
                Initialize(SourceName, true);

            if (_respawnModule)
                _respawnModule.Load(SaveController.GlobalSaveId);
        }

        /// <summary>
        /// Drops are granted before the respawn state is saved and the object is pooled.
        /// IsPickupAble is cleared last, so CanInteract turns false for an object that is kept.
        /// </summary>
        public override void Use()
        {
            GetDrop(transform.position);

            RespawnModule.Save(SaveController.GlobalSaveId);

            DespawnPointer();
            if (!DontDestroyOnUse)
                Despawn();
            IsPickupAble = false;
        }


		public void GetDrop(Vector3 pos)
        {
            List<InventoryRecord> itemsToPunkup = new List<InventoryRecord>();
            
            foreach(var item in items)
            {
                // Each entry is rolled on its own: with rate 0.25 it drops when rnd is at most
                // 0.25, and a rate of 1 or more always drops.
                float rnd = Random.value;
                if (rnd > item.rate)
                    continue;

                // Entries sharing an Id merge into one record. The first hit is stored as a copy
                // and later hits add their Count to that copy, so two rows of Count 2 give one
                // record of Count 4.
                InventoryRecord rec = itemsToPunkup.FirstOrDefault(x => x.Id == item.record.Id);
                if (rec == null)
                {
                    itemsToPunkup.Add(item.record.Copy());
                }
                else
                {
                    rec.Count += item.record.Count;
                }
            }

            // Returns what did not fit into the inventory; the check below treats null and an
            // empty list alike as everything taken.
            var notPickuped = Singleton<DataBaseManager>.Instance.AddInventoryRecords(itemsToPunkup);

            if (notPickuped != null && notPickuped.Count > 0)
            {
                SingletonMonoBehaviour<TipsController>.Instance.SetTip("Inventory is full!");

                // Leftovers go into a pooled sack at IconPosition with rate 1 on every entry, so
                // its own GetDrop hands them all over. InitOnStart is cleared so its Start does
                // not replace them from the database, and 60 is passed as the second Despawn
                // argument.
                var go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(Resources.Load(
                    "Items/" + DataBaseManager.GetResourcesPath("Sack")
                    ) as GameObject, IconPosition, transform.rotation);

                var drop = go.GetComponent<DropBase>();
                if (drop)
                    drop.items = notPickuped.Select(x => new PairInvenyoryRecordRate { rate = 1, record = x }).ToArray();
                drop.IsPickupAble = true;
                drop.InitOnStart = false;
                AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(go, 60);
            }

            // A position of Vector3.zero skips the effect; otherwise only the first merged
            // record's id is passed on.
            if (pos != Vector3.zero && itemsToPunkup.Count > 0)
            {
                PickupEffect(itemsToPunkup[0].Id, pos);
            }
        }

        protected void PickupEffect(int id, Vector3 pos)
        {

        }

        /// <summary>
        /// Resolves the module from the serialized field, then from this GameObject, and adds a new
        /// component as a last resort, so it never returns null.
        /// </summary>
        [SerializeField]
        private RespawnModule RespawnModule
        {
            get
            {
                if(_respawnModule == null)
                {
                    _respawnModule = GetComponent<RespawnModule>();
                }
                if(_respawnModule == null)
                {
                    _respawnModule = gameObject.AddComponent<RespawnModule>();
                }
                return _respawnModule;
            }
        }

        /// <summary>
        /// Falls back to the GameObject name cut at the first space and then the first parenthesis:
        /// "Tree (3)" and "Tree(Clone)" both give "Tree". The result is cached in _sourceName.
        /// </summary>
        public string SourceName
        {
            get
            {
                if (string.IsNullOrEmpty(_sourceName))
                {
                    _sourceName = name.Split(' ')[0].Split('(')[0];
                }
                return _sourceName;
            }
        }

        /// <summary>
        /// A null sourceName clears _sourceName, so lookups fall back to the name-derived
        /// SourceName. interactable picks the collider layer, and a balance or sourceDrops passed
        /// in skips its own query. If no drop rows are found, the old items stay and a warning is
        /// logged.
        /// </summary>
        public void Initialize(string sourceName = null, bool interactable = false, SourceBalance balance = null, SourceDrop[] sourceDrops = null)
        {
            _sourceName = sourceName;
            if (interactable)
            {
                Collider.gameObject.layer = LayerMask.NameToLayer("AfterDeath");
            }
            else
            {
                Collider.gameObject.layer = LayerMask.NameToLayer("Item");
            }

            if (balance == null)
            {
                balance = DataBaseManager.BalanceDataBase.GetRecord<SourceBalance>(x => x.SourceName == SourceName);
            }
            if (balance != null)
            {
                PickupTime = balance.InteractTime;
            }
            if (sourceDrops == null)
            {
                sourceDrops = DataBaseManager.BalanceDataBase.GetRecords<SourceDrop>(x => x.SourceName == SourceName);
            }
            if (sourceDrops != null)
            {
                items = new PairInvenyoryRecordRate[sourceDrops.Length];
                for(int i = 0; i < items.Length; i++)
                {
                    items[i].record = sourceDrops[i];
                    items[i].rate = sourceDrops[i].DropChanceFloat;
                }
            }
            else
            {
                Debug.LogWarning("Drop Not Found");
            }
        }


        /// <summary>
        /// Stores the given array itself, so later changes to that array also change this drop
        /// table.
        /// </summary>
        public void Initialize(PairInvenyoryRecordRate[] records)
        {
            items = records;
        }

        [ContextMenu("[Init] SourceFromGoName")]
        public void SourceFromName()
        {
            Initialize();
        }

        /// <summary>
        /// Builds a single guaranteed entry for the Weapon row whose id matches SourceName, using
        /// that weapon's durability, and sets PickupTime to 3. The record Name is the full
        /// GameObject name, not SourceName.
        /// </summary>
        [ContextMenu("WeaponFromName")]
        public void WeaponFromName()
        {
            var id = DataBaseManager.NameToId(SourceName);
            var weap = DataBaseManager.BalanceDataBase.GetRecord<Weapon, UltimateData>(x => x.Id == id);
            if(weap == null)
            {
                Debug.Log(name + " source not found.");
                return;
            }
            var inv = new InventoryRecord {
                Count = 1,
                Durability = weap.Durability,
                Id = id,
                Name = name
            };
            items = new PairInvenyoryRecordRate[1];
            items[0] = new PairInvenyoryRecordRate { rate = 1, record = inv };
            if (items.Length > 0)
            {
                IsPickupAble = true;
                PickupTime = 3;
            }
        }

        /// <summary>
        /// Works like WeaponFromName but skips the database check: any name yields a Count 1 record
        /// with Durability 0.
        /// </summary>
        [ContextMenu("ObjectFromName")]
        public void ObjectFromName()
        {
            var id = DataBaseManager.NameToId(SourceName);
            var inv = new InventoryRecord
            {
                Count = 1,
                Durability = 0,
                Id = id,
                Name = name
            };
            items = new PairInvenyoryRecordRate[1];
            items[0] = new PairInvenyoryRecordRate { rate = 1, record = inv };

            if (items.Length > 0)
            {
                IsPickupAble = true;
                PickupTime = 3;
            }
        }

        /// <summary>
        /// Copies RespawnTime from the SourceBalance row for SourceName into the respawn module,
        /// then initializes it.
        /// </summary>
        [ContextMenu("Init Respawn")]
        public void InitRespawn()
        {
            var row = DataBaseManager.BalanceDataBase.GetRecord<SourceBalance>(x => x.SourceName == SourceName);
            RespawnModule.RespawnTime = row.RespawnTime;
            RespawnModule.InitializeRespawn();
        }
    }
}
