/*
 * Makes the third tutorial message available when three things hold: the active scene is the game
 * scene or the new-game cutscene, the message has not been shown yet, and the TutorialPhase3 event
 * has been received.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HelperSystem.Conditions
{
    public class ConditionTutorialPhase3 : AbstractHelperCondition
    {
        const string GAME_SCENE_NAME = "GameScene";
        const string CUTSCENE_TEMP = "NewGameCutscene";

        public ConditionTutorialPhase3()
        {
            _messageType = HelperMessageType.TutorialPhase3;
        }

        public override bool IsAvailable()
        {
            // This compares the active scene's name, so a scene that is merely loaded alongside
            // another does not satisfy it.
            return (SceneManager.GetActiveScene().name == GAME_SCENE_NAME || SceneManager.GetActiveScene().name == CUTSCENE_TEMP) &&
                    !HelperController.Instance.IsComplete(GetHelperMessageID()) &&
                    HelperController.Instance.EventListener.IsRecieved(HelperEventType.TutorialPhase3);
        }
    }
}
