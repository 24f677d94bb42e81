/*
 * Tutorial step that shows its message and finishes once the player presses the use button, then
 * reports completion and hides the message.
 */
using System;
using System.Collections;
using Game.UI;
using HelperSystem.Data;
using UnityEngine;

namespace HelperSystem.Actions
{
    public class ActionTutorialPhase4 : AbstractHelperAction
    {
        private const int DEFAULT_CANVAS_ORDER = 10;
        /// <summary>
        /// Static and shared by every instance. Execute does not reset it, so after it turns true
        /// any later run finishes on the first WaitUntil check.
        /// </summary>
        public static bool _isUseClicked;

        public ActionTutorialPhase4(Action<HelperMessageType> callback)
        {
            OnCompleteAction = callback;
            _messageType = HelperMessageType.TutorialPhase4;
        }

        public override void Execute()
        {
            HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
            HelperController.Instance.StartCoroutine(WaitCoroutine());
        }

        private IEnumerator WaitCoroutine()
        {
            // The handler unsubscribes itself on the first use, so only one press sets the flag.
            PlayerControllsUIController.OnUse += OnUseCallback;

            HelperMessageData data = GetData();
            HelperController.Instance.UIController.ShowMessage(data, false);
            yield return new WaitUntil(() =>
            {
                return _isUseClicked;
            });

            RaiseOnCompleteAction();
            HelperController.Instance.UIController.HideMessage();
        }

        private void OnUseCallback()
        {
            PlayerControllsUIController.OnUse -= OnUseCallback;
            _isUseClicked = true;
        }
    }
}
