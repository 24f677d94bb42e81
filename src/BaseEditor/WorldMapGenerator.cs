/*
 * Editor-mode component that only holds world map settings: two Inspector toggles, a scene folder
 * path, an XML config save path, a segment scale, a ground height, and lists of world segments and
 * scene objects.
 */
namespace BaseEditor
{
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]
	public class WorldMapGenerator : MonoBehaviour
	{
        [Tooltip("ISLAND PARTS TO SCENE")] [SerializeField]
        private bool generateScenes = false;
        
        [Tooltip("FULL ISLAND TO SCENE")] [SerializeField]
        private bool CreateScenes = false;
    
        public const string path = "Assets/_Scenes/WorldMap/";
        [Header("Not Works")]
        public int segmentScale = 100;
        public const string CONFIG_SAVE_PATH = "Assets/StreamingAssets/globalMap.xml";
        public float groundZero = -9.99f;

        /// <summary>
        /// This list has no SerializeField, so Unity does not save it with the scene.
        /// </summary>
        private List<SeamlessWorld> worldSegments = new List<SeamlessWorld>();

        /// <summary>
        /// Serialized, so this list stays in the scene and can be edited in the Inspector.
        /// </summary>
        [SerializeField]
        private List<GameObject> woldGameObjects = new List<GameObject>();
    }
}
