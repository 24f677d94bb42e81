/*
 * Shows the configured helper message with the optional block flag, lifts the helper canvas to
 * order 10, and reports completion at once without waiting for the player. The optional block
 * defaults to true.
 */
using System;

namespace HelperSystem.Actions
{
    public class ActionBasic : AbstractHelperAction
    {
        private const int DEFAULT_CANVAS_ORDER = 10;

        private bool _activateOptionalBlock = true;

        public ActionBasic(Action<HelperMessageType> callback, HelperMessageType messageType)
        {
            OnCompleteAction = callback;
            _messageType = messageType;
        }

        public ActionBasic(Action<HelperMessageType> callback, HelperMessageType messageType, bool activateOptionalBlock)
            : this(callback, messageType)
        {
            // The chained constructor has already set the callback and message type.
            _activateOptionalBlock = activateOptionalBlock;
        }

        public override void Execute()
        {
            HelperController.Instance.UIController.ShowMessage(GetData(), _activateOptionalBlock);
            HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
            // Completion is raised right after the message is shown, while the message is still
            // visible.
            RaiseOnCompleteAction();
        }
    }
}
