/*
 * Conditions for showing a helper message. The basic one requires the named active scene, a
 * completed tutorial unless that check is turned off, the message not yet completed, and the given
 * event received. ConditionNoInterface also requires the game canvas to be active and the player
 * canvas to be inactive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using HelperSystem;
using Game.UI;

namespace HelperSystem.Conditions
{
    public class ConditionBasic : AbstractHelperCondition
    {
        private string _sceneName;
        private HelperEventType _eventType;
        private bool _checkTutorialForComplete;

        public ConditionBasic(HelperMessageType message, string sceneName, HelperEventType eventType, bool checkTutorialForComplete = true)
        {
            _messageType = message;
            _sceneName = sceneName;
            _checkTutorialForComplete = checkTutorialForComplete;
            _eventType = eventType;
        }

        public override bool IsAvailable()
        {
            // With the tutorial check turned off, this part counts as met.
            var isTutorial = _checkTutorialForComplete == false ? true : HelperController.Instance.IsTutorialComplete();
            // The && chain short-circuits, so the HelperController queries run only after the
            // scene name matches.
            bool available = SceneManager.GetActiveScene().name == _sceneName
            && isTutorial
            && HelperController.Instance.IsComplete(GetHelperMessageID()) == false
            && HelperController.Instance.EventListener.IsRecieved(_eventType);
            return available;
        }
    }

    public class ConditionNoInterface : ConditionBasic
    {
        public ConditionNoInterface(HelperMessageType message, string sceneName, HelperEventType eventType, bool checkTutorialForComplete = true) : base(message, sceneName, eventType, checkTutorialForComplete)
        {
        }

        public override bool IsAvailable()
        {
            // The null check on GameUIManager comes before its GetController calls, so those calls
            // are skipped when it is missing.
            return base.IsAvailable() == true && GameUIManager.Instance != null
                && GameUIManager.Instance.GetController<GameCanvasUIController>(ControllerNames.GAME_CANVAS).gameObject.activeInHierarchy == true
                && GameUIManager.Instance.GetController<PlayerCanvasUIController>(ControllerNames.PLAYER_CANVAS).gameObject.activeInHierarchy == false;
        }
    }
}
