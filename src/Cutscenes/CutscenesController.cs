/*
 * On each player start, additively loads the new-game cutscene scene when a new game is running
 * and the tutorial flag has not been saved.
 */
using GALMEZA.Game.Interact;
using GALMEZA.Patterns;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Cutscenes
{
    public class CutscenesController : Singleton<CutscenesController>
    {
        private AbstractCutscene _currentCutscene;
        
        
        void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStartHandler;
        }

        private void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStartHandler;
        }


        void OnPlayerStartHandler()
        {
            // Once NewGameCutscene.IsDone is stored, later player starts skip the cutscene even in
            // a new game.
            if (GlobalGameManager.IsNewGame && !NewGameCutscene.IsDone)
            {
                SceneManager.LoadScene("NewGameCutscene", LoadSceneMode.Additive);
            }
        }
    }
}
