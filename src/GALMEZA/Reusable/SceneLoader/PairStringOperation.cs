/*
 * Holds one scene load request: the scene name, its load mode, and the async operation and
 * bundle-loading routine tracked for it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALMEZA.Reusable.SceneLoader
{
    public class PairStringOperation
    {
        public string sceneName;
        public AsyncOperation operation;
        public IEnumerator bundleLoading;
        public LoadSceneMode mode;

        public PairStringOperation( string sceneName )
        {
            this.sceneName = sceneName;
        }
    }
}
