/*
 * Loads companion scenes automatically. Whenever a scene finishes loading, its name is matched
 * against the table and each listed companion is requested additively through SceneLoader. The
 * handler is subscribed only while this component is enabled.
 */
using System.Linq;
using UnityEngine.SceneManagement;

namespace GALMEZA.Reusable.SceneLoader
{
    public class SceneLoaderReferencies : SingletonMonoBehaviour<SceneLoaderReferencies>
    {
        public PairStringStringArray[] SceneReferencies = new PairStringStringArray[]
        {
            new PairStringStringArray { BaseScene = "MenuScene", ReferecedScenes = new string[] { "Weather", "GlobalMap" } },
            new PairStringStringArray { BaseScene = "GameScene", ReferecedScenes = new string[] { "Weather", "GlobalMap" } }
        };

        void OnEnable()
        {
            SceneManager.sceneLoaded += LoadDependencies;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= LoadDependencies;
        }

        void LoadDependencies( Scene scene, LoadSceneMode mode )
        {
            // Only the first matching entry is used. Scenes not in the table load nothing extra,
            // and companions trigger no further loads unless they are listed as base scenes.
            var loader = SceneReferencies.FirstOrDefault( x => x.BaseScene == scene.name );

            // SceneLoader.Loading waits until the loader's own scene has brought SceneLoader.Instance.
            if(loader != null)
            {
                StartCoroutine(SceneLoader.Loading(loader.ReferecedScenes));
            }
        }
    }
}
