/*
 * An interactable chest that, when used, raises a static event carrying itself, so other code
 * handles opening it. It stays non-interactable until PlaceChest or Initialize is called.
 * Initialize reads the chest's capacity from the balance database by the object's name and moves
 * it to layer 29. The InstanceSave component holds the handler id set by PlaceChest and is found
 * or added on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Game.DataBase;
using GALMEZA.Game.Interact;
using UnityEngine;

namespace GALMEZA.Game.Chests
{
    [RequireComponent(typeof(SaveLoadModule.InstanceSave))]
    public class ChestBase : InteractableBase 
    {
        bool isOpen;
        public InteractionIcon _icon;
        [SerializeField]private GALMEZA.Game.SaveLoadModule.InstanceSave _instanceSave;
        [SerializeField] private bool _canInteract;
        public static event Action<ChestBase> OnChestOpen;

        public List<ChestRecord> itemsListChest = new List<ChestRecord>();
        public int capacity = 4;

        void OnEnable() 
        {
        }
        void OnDisable()
        {
        }

        private void ChestRefresh(ChestBase chest)
        {
            // Takes the other chest's list by reference, so both chests then share and change the
            // same list.
            itemsListChest = chest.itemsListChest;
        }


        public override void Use()
        {
            // Does nothing when no handler is subscribed.
            if (OnChestOpen != null)
            {
                OnChestOpen(this);
            }
        }
        
        public override bool CanInteract
        {
            // Stays false until PlaceChest or Initialize sets it, unless set in the inspector.
            get { return _canInteract; }
        }

        public override float InteractTime
        {
            get { return 1; }
        }

        public override IconPath IconName
        {
            get { return IconPath.TakeIcon; }
        }

        public override InteractionIcon Icon
        {
            get { return _icon; }

            set { _icon = value; }
        }

        [SerializeField]
        public SaveLoadModule.InstanceSave InstanceSave
        {
            // Gets the serialized reference, else a component on the object, else adds one, so a
            // valid component is returned.
            get
            {
                if (_instanceSave == null)
                {
                    _instanceSave = GetComponent<SaveLoadModule.InstanceSave>();
                }
                if (_instanceSave == null)
                {
                    _instanceSave = gameObject.AddComponent<SaveLoadModule.InstanceSave>();
                }

                return _instanceSave;
            }
        }

        public void PlaceChest(string chestInfo = null)
        {
            if (chestInfo != null)
            {
                // Parses the text into the handler id, for example "12" gives 12; text that fails
                // to parse sets it to 0, and null leaves it as it was.
                int.TryParse(chestInfo, out InstanceSave._handlerId);
            }
            _canInteract = true;
        }
        
        [ContextMenu("Initialize Chest")]
        public void Initialize()
        {
          

            // Capacity comes from the balance record whose Id matches the id derived from this
            // object's name.
            int id = DataBaseManager.NameToId(gameObject.name);

            capacity =
                DataBaseManager.BalanceDataBase.GetRecord<global::Game.DataBase.Chest, UltimateData>(
                    x => x.Id == id).Capasity;

            _canInteract = true;

            Patterns.Base.SetLayer(gameObject, 29);
        }

        private static bool CheckChestIdExist(int chestId)
        {
            // True when the game database has a chest record with that handler id.
            return DataBaseManager.GameDataBase.GetRecord<ChestRecord, ChestRecord>(x => x.HandlerId == chestId)!= null;
        }
    }
}
