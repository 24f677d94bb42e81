/*
 * Maps a base scene name to the scenes loaded alongside it.
 */
namespace GALMEZA.Reusable.SceneLoader
{
    public class PairStringStringArray
    {
        public string BaseScene;
        public string[] ReferecedScenes;
    }
}
