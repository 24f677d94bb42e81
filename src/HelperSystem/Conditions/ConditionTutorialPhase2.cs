/*
 * Makes the second tutorial message available when three things hold: the TutorialPhase2 event has
 * been received, the game scene or the new-game cutscene is loaded, and the message has not been
 * shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HelperSystem.Conditions
{
    public class ConditionTutorialPhase2 : AbstractHelperCondition
    {
        const string GAME_SCENE_NAME = "GameScene";
        
        public ConditionTutorialPhase2()
        {
            _messageType = HelperMessageType.TutorialPhase2;
        }

        public override bool IsAvailable()
        {
            // Any loaded scene matches here, not only the active scene.
            return HelperController.Instance.EventListener.IsRecieved(HelperEventType.TutorialPhase2) && 
                    (SceneManager.GetSceneByName(GAME_SCENE_NAME).isLoaded || SceneManager.GetSceneByName("NewGameCutscene").isLoaded)&&                   
                    !HelperController.Instance.IsComplete(GetHelperMessageID());
        }
    }
}
