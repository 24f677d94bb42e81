/*
 * Allows the item-to-equip helper when the tutorial is complete, the named scene is active and the
 * message is not yet completed. The inventory must also hold a positive count of an equippable
 * item, and the player canvas's first child controller must be active. The cheaper checks come
 * first and short-circuit the inventory scan.
 */
using UnityEngine.SceneManagement;
using Game.DataBase;
using HelperSystem.Utils;
using System.Collections.Generic;
using Game.UI;

namespace HelperSystem.Conditions
{
    public class ConditionPlayerHasItemToEquip : AbstractHelperCondition
    {
        private string _sceneName;
        /// <summary>
        /// Filled from HelperUtils only when it is empty, so an empty result is queried again on
        /// every call.
        /// </summary>
        private List<int> _itemsToEquipID = new List<int>();

        public ConditionPlayerHasItemToEquip(string sceneName)
        {
            _sceneName = sceneName;
            _messageType = HelperMessageType.HasItemToEquip;
        }

        public override bool IsAvailable()
        {
            return HelperController.Instance.IsTutorialComplete()
            && SceneManager.GetActiveScene().name == _sceneName
            && HelperController.Instance.IsComplete(GetHelperMessageID()) == false
            && HasItem()
            && IsInventoryInterface();
        }

        private bool IsInventoryInterface()
        {
            // Reads the first entry of the player canvas's UIControllers.
            return GameUIManager.Instance.GetController<PlayerCanvasUIController>(ControllerNames.PLAYER_CANVAS).UIControllers[0].gameObject.activeInHierarchy;
        }

        private bool HasItem()
        {
            bool available = false;
            if (_itemsToEquipID.IsNullOrEmpty()) _itemsToEquipID = HelperUtils.GetCanEquipItemsID();
            var items = DataBaseManager.GameDataBase.GetCachedTableOrCreate<InventoryRecord>();
            if (!items.IsNullOrEmpty())
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // An item must both be in the list and have Count above 0. A matching Id with
                    // Count 0 does not count, and the loop stops at the first match.
                    available = _itemsToEquipID.Contains(items[i].Id) && items[i].Count > 0;
                    if (available) break;
                }
            }
            return available;
        }
    }
}
