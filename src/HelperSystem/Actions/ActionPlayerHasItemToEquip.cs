/*
 * Shows the basic helper message. After 0.1 s of real time, it moves the highlight background and
 * the gesture onto an inventory slot that holds an item from the can-equip list.
 */
using System;
using GameUI.Helper;
using UnityEngine;
using Game.UI;
using System.Linq;
using HelperSystem.Utils;
using Game.DataBase;
using System.Collections;
using System.Collections.Generic;

namespace HelperSystem.Actions
{

    public class ActionPlayerHasItemToEquip : ActionBasic
    {
        private SimpleUISlot _inventorySlot;
        public ActionPlayerHasItemToEquip(Action<HelperMessageType> callback, HelperMessageType messageType) : base(callback, messageType)
        {

        }

        public override void Execute()
        {
            // The coroutine runs on HelperController because this action is not a MonoBehaviour
            // and cannot start coroutines itself.
            base.Execute();
            HelperController.Instance.StartCoroutine(SetupCoroutine());
        }

        private IEnumerator SetupCoroutine()
        {
            // Real-time waiting ignores Time.timeScale, so the delay passes even while game time
            // is paused.
            yield return new WaitForSecondsRealtime(0.1f);
            SetupHighlight();
        }

        private void SetupHighlight()
        {
            var control = HelperController.Instance.UIController;
            var itemsToEquipID = HelperUtils.GetCanEquipItemsID();

            var _inventoryController = GameUIManager.Instance.GetControllerRecursive<InventoryUIController>();
            // Without an inventory UI, the highlight and gesture stay where they were.
            if (_inventoryController == null) return;

            // The slot test casts each slot's click data to InventoryRecord and matches its Id
            // against the equippable IDs.
            _inventorySlot = _inventoryController.GetSlot(x => itemsToEquipID.Contains((x.OnClickData as InventoryRecord).Id));

            control.HighlightBG.position = _inventorySlot.transform.position;
            control.GestureRoot.position = _inventorySlot.transform.position;
        }
    }
}
