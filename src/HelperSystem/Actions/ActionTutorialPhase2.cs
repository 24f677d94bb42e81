/*
 * Tutorial step for the touch pad. It shows its message and waits for a press, then adds up
 * absolute screen-touch axis input multiplied by frame time until the sum reaches 10. It then
 * records the end analytic, reports completion and hides the message.
 */
using System;
using System.Collections;
using CnControls;
using UnityEngine;

namespace HelperSystem.Actions
{
    public class ActionTutorialPhase2 : AbstractHelperAction
    {
        private const float WAIT_TIME = 3f;
        private const int DEFAULT_CANVAS_ORDER = 10;

        private const string ANALYTIC_CATEGORY = "tutor";
        private const string ANALYTIC_ACTION_BEGIN = "onClick touchPad ";
        private const string ANALYTIC_ACTION_END = "onRelease touchPad ";
        private const string ANALYTIC_END_TIMER = "endTimerStep ";

        public ActionTutorialPhase2(Action<HelperMessageType> callback)
        {
            OnCompleteAction = callback;
            _messageType = HelperMessageType.TutorialPhase2;
        }

        public override void Execute()
        {
            HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
            HelperController.Instance.StartCoroutine(WaitCoroutine());
        }

        private IEnumerator WaitCoroutine()
        {
            var data = GetData();
            HelperController.Instance.UIController.ShowMessage(data, false);
            yield return WaitForInput();
            CompleteAction();
        }

        private IEnumerator WaitForInput()
        {
            while (!HasInput())
            {
                yield return null;
            }
            SendOneTimeAnalyticEvent(0, ANALYTIC_CATEGORY, ANALYTIC_ACTION_BEGIN + GetHelperMessageID(), string.Empty);
            float total = 0;
            // Holding the X axis at 1 with Y at 0 takes 10 seconds, and both axes at 1 take 5.
            // Frames without axis input add nothing, so this has no timeout.
            while (total < 10f)
            {
                // The absolute value makes every direction count toward the total.
                total += Mathf.Abs(CnInputManager.GetAxis("Screen Touch X")) * Time.deltaTime;
                total += Mathf.Abs(CnInputManager.GetAxis("Screen Touch Y")) * Time.deltaTime;
                yield return null;
            }
        }

        private bool HasInput()
        {
            return Input.GetMouseButton(0) || Input.touchCount > 0;
        }

        private void CompleteAction()
        {
            // ID 2 marks the end of the step and is recorded once per action.
            SendOneTimeAnalyticEvent(2, ANALYTIC_CATEGORY, ANALYTIC_END_TIMER + GetHelperMessageID(), string.Empty);
            RaiseOnCompleteAction();
            HelperController.Instance.UIController.HideMessage();
        }
    }
}
