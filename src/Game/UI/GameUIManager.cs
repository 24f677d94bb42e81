// The root of the game's UI (on the scene's main canvas). Its UIControllers are the top panels
// (game canvas, player canvas, build, global map, game over, settings); callers switch them through Instance.
using GALMEZA.Game;

namespace Game.UI
{
    public class GameUIManager : UIControllerParent
    {
        public static GameUIManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
