/*
 * Tracks which helper events the player has triggered, as a duplicate-free list of HelperEventType
 * values. The constructor subscribes handlers to static game events for crouch, run, map opening,
 * craft info, weapon equip, level up and interaction icons. Each handler, like ReportEvent for
 * outside callers, funnels into AddEvent. UpdateLoop polls the player's stats and records low
 * ones. Other code queries IsRecieved and can RemoveEvent or Clean so events can be recorded
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Game.UI;
using Game.UI.Craft;
using GameItems;
using GALMEZA.Game.GlobalMap;
using UnityEngine;

namespace HelperSystem
{
    public class HelperEventListener
    {
        /// <summary>
        /// Item ids matched in the placement and equip switches.
        /// </summary>
        private const int ID_BED = 34;
        private const int ID_WORK_TABLE = 15000003;
        private const int ID_COOKING_FIRE = 97;
        private const int ID_STONE_CUTTER = 98;
        private const int ID_SMITHY = 99;

        private const int ID_BOW0 = 13000005;
        private const int ID_BOW1 = 107;
        private const int ID_FISHING_ROD = 13000004;
        private const int ID_BUCKET = 13000003;


        private const int CATEGORY_ALL = 0;
        private const int CATEGORY_ARMOR = 2;
        private const int CATEGORY_WEAPONS = 3;
        private const int CATEGORY_CONSUMABLES = 4;
        private const int CATEGORY_CONSTRUCTIONS = 5;

        private const string TAG_WATER = "Water";

        /// <summary>
        /// A stat whose Percents value is at or below this counts as low, so exactly 0.3 already
        /// triggers.
        /// </summary>
        private const float STATS_LOW_PERCENT = 0.3f;

        /// <summary>
        /// Used as a set: AddEvent skips duplicates, so each type is stored at most once.
        /// </summary>
        private List<HelperEventType> _recievedEvents = new List<HelperEventType>();

        readonly List<int> ID_WALLS = new List<int>()
         {15000001};
        readonly List<int> ID_ROOFS = new List<int>()
         { 42, 75, 81, 122, 123 };

        readonly List<AttackType> ID_MELEE_WEAPONS = new List<AttackType>()
        {  AttackType.Melee, AttackType.Spear};

        HelperSystem.Data.HelperDetectionData<EnvironmentObject> _resourceCache = new Data.HelperDetectionData<EnvironmentObject>();

        /// <summary>
        /// Handlers are attached here, so creating the listener is what starts the recording.
        /// </summary>
        public HelperEventListener()
        {
            UserControl.onSetCrouch += OnCrouchRecieved;
            UserControl.onSetRun += OnRunRecieved;
            GlobalMapUIController.OnMapOpen += OnMapOpened;
            CraftCheckUIController.OnCraftInfoSet += Instance_onCraftItemInfoSet;
            PlayerEquipManager.OnWeaponEquiped += OnEquipHandler;
            PlayerLevelManager.OnPlayerLevelUp += OnPlayerLevelUpHandler;
            GALMEZA.Game.Interact.InteractionTrigger.OnIconAdded += PickupTrigger_OnIconAdded;
        }

        public void ReportEvent(HelperEventType eventType)
        {
            AddEvent(eventType);
        }

        void AddEvent(HelperEventType recievedEvent)
        {
            if (!_recievedEvents.Contains(recievedEvent))
                _recievedEvents.Add(recievedEvent);
        }

        public bool IsRecieved(HelperEventType eventType)
        {
            return _recievedEvents.Contains(eventType);
        }

        /// <summary>
        /// Once an event is removed, the next matching report records it again.
        /// </summary>
        public void RemoveEvent(HelperEventType eventType)
        {
            _recievedEvents.Remove(eventType);
        }

        public void Clean()
        {
            _recievedEvents.Clear();
        }

        /// <summary>
        /// Polls on every call; since AddEvent ignores duplicates, a stat that stays low is
        /// recorded once until RemoveEvent or Clean clears it.
        /// </summary>
        public void UpdateLoop()
        {
            CheckStats();
        }

        void CheckStats()
        {
            // Nothing is checked until PlayerStats.Instance exists.
            if (PlayerStats.Instance != null)
            {
                if (IsLowFood())
                    AddEvent(HelperEventType.StatsLowFood);
                // Health uses PlayerStats' own critical check instead of the 0.3 threshold.
                if (PlayerStats.Instance.IsCriticalHealth())
                    AddEvent(HelperEventType.StatsLowHealth);
                if (IsLowWarm())
                    AddEvent(HelperEventType.StatsLowWarm);
                if (IsLowWater())
                    AddEvent(HelperEventType.StatsLowWater);
            }
        }

        bool IsLowWater()
        {
            return PlayerStats.Instance.Thirst.Percents <= STATS_LOW_PERCENT;
        }

        bool IsLowFood()
        {
            return PlayerStats.Instance.Hunger.Percents <= STATS_LOW_PERCENT;
        }

        /// <summary>
        /// Low warmth is judged from the Energy stat.
        /// </summary>
        bool IsLowWarm()
        {
            return PlayerStats.Instance.Energy.Percents <= STATS_LOW_PERCENT;
        }


        #region Reports
        /// <summary>
        /// The flag value is ignored, so entering or leaving crouch, like toggling run, records the
        /// event.
        /// </summary>
        void OnCrouchRecieved(bool isCrouching)
        {
            AddEvent(HelperEventType.Crouch);
        }

        void OnRunRecieved(bool isRunning)
        {
            AddEvent(HelperEventType.Run);
        }

        void OnMapOpened()
        {
            AddEvent(HelperEventType.MapOpened);
        }

        /// <summary>
        /// Only the five building ids map to events; any other placed id is ignored.
        /// </summary>
        void OnItemPlacedHandler(int id)
        {
            switch (id)
            {
                case ID_BED:
                    AddEvent(HelperEventType.BedPlaced);
                    break;
                case ID_COOKING_FIRE:
                    AddEvent(HelperEventType.WorkbenchEatPlaced);
                    break;
                case ID_SMITHY:
                    AddEvent(HelperEventType.WorkbenchSmithyPlaced);
                    break;
                case ID_STONE_CUTTER:
                    AddEvent(HelperEventType.WorkbenchStonePlaced);
                    break;
                case ID_WORK_TABLE:
                    AddEvent(HelperEventType.WorkbenchWoodPlaced);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only opening records an event; a false flag does nothing.
        /// </summary>
        void OnFastUsageOpened(bool isOpened)
        {
            if (isOpened)
            {
                AddEvent(HelperEventType.FastUsageOpened);
            }
        }

        /// <summary>
        /// Category ids 2 to 5 map to inventory events; any other value, including CATEGORY_ALL,
        /// records nothing.
        /// </summary>
        void OnCraftCategoryCreated(int categoryType)
        {
            switch (categoryType)
            {
                case CATEGORY_CONSTRUCTIONS:
                    AddEvent(HelperEventType.InventoryOpenConstructions);
                    break;
                case CATEGORY_ARMOR:
                    AddEvent(HelperEventType.InventoryOpenArmor);
                    break;
                case CATEGORY_CONSUMABLES:
                    AddEvent(HelperEventType.InventoryOpenEat);
                    break;
                case CATEGORY_WEAPONS:
                    AddEvent(HelperEventType.InventoryOpenWeapons);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The wall and roof lists are checked independently, so an id found in both records both
        /// events.
        /// </summary>
        void OnItemSelectedToPlaceHandler(int itemID)
        {

            if (ID_WALLS.Contains(itemID))
            {
                AddEvent(HelperEventType.WallPicked);
            }

            if (ID_ROOFS.Contains(itemID))
            {
                AddEvent(HelperEventType.RoofPicked);
            }
        }

        void OnEquipHandler(Game.DataBase.Weapon weapon)
        {
            // A null weapon records nothing.
            if (weapon == null)
                return;
            switch (weapon.Id)
            {
                // Both bow ids record the same EqupBow event.
                case ID_BOW0:
                case ID_BOW1:
                    AddEvent(HelperEventType.EqupBow);
                    break;
                case ID_FISHING_ROD:
                    AddEvent(HelperEventType.EquipFishingRod);
                    break;
                case ID_BUCKET:
                    AddEvent(HelperEventType.EquipBucket);
                    break;
                default:
                    break;
            }

            // Checked after the id switch, so a weapon with the Melee or Spear attack type records
            // EquipMeleeWeapon in addition to any id-based event.
            if (ID_MELEE_WEAPONS.Contains(weapon.AttackType))
            {
                AddEvent(HelperEventType.EquipMeleeWeapon);
            }

        }

        #endregion

        /// <summary>
        /// Any new interaction icon counts as detecting a resource.
        /// </summary>
        void PickupTrigger_OnIconAdded()
        {
            AddEvent(HelperEventType.DetectResource);
        }

        private void Instance_onCraftItemInfoSet()
        {
            AddEvent(HelperEventType.CraftItemSelected);
        }

        /// <summary>
        /// Every level gained records the same PlayerLevelUp event.
        /// </summary>
        void OnPlayerLevelUpHandler(int level)
        {
            AddEvent(HelperEventType.PlayerLevelUp);
        }

        bool DetectResources(Collider col)
        {
            if (_recievedEvents.Contains(HelperEventType.DetectResource))
                return false;
            EnvironmentObject resource = _resourceCache.GetResource(col);
            if(resource == null)
                return false;
            
            return false;
        }
    }
}
