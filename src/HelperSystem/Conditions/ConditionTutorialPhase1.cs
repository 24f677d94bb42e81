/*
 * Makes the first tutorial message available when three things hold: the TutorialPhase1 event has
 * been received, the game scene or the new-game cutscene is loaded, and the message has not been
 * shown yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HelperSystem.Conditions
{
    public class ConditionTutorialPhase1 : AbstractHelperCondition
    {
        const string GAME_SCENE_NAME = "GameScene";
        const string CUTSCENE_TEMP = "NewGameCutscene";

        public ConditionTutorialPhase1()
        {
            _messageType = HelperMessageType.TutorialPhase1;
        }

        public override bool IsAvailable()
        {
            // Uses isLoaded, so an additively loaded scene counts even when another scene is the
            // active one.
            return HelperController.Instance.EventListener.IsRecieved(HelperEventType.TutorialPhase1) &&
                    (SceneManager.GetSceneByName(GAME_SCENE_NAME).isLoaded || SceneManager.GetSceneByName(CUTSCENE_TEMP).isLoaded) &&                   
                    !HelperController.Instance.IsComplete(GetHelperMessageID());
        }
    }
}
