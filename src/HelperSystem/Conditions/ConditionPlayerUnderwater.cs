/*
 * Decides when the underwater hint may appear: once all four tutorial phases are shown, the scene
 * passed in is the active one, this hint has not been shown yet, and swimming is enabled on the
 * player's controller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using GALMEZA.Game.Person;

namespace HelperSystem.Conditions
{
    public class ConditionPlayerUnderwater : AbstractHelperCondition
    {
        private string _sceneName;

        public ConditionPlayerUnderwater(string sceneName)
        {
            _sceneName = sceneName;
            _messageType = HelperMessageType.PlayerUnderwater;
        }

        public override bool IsAvailable()
        {
            return HelperController.Instance.IsTutorialComplete() &&                
                    SceneManager.GetActiveScene().name == _sceneName &&                   
                    !HelperController.Instance.IsComplete(GetHelperMessageID()) &&                   
                    PersonInput.Instance._controller._swiming.Enabled;
        }
    }
}
