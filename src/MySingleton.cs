/*
 * Holds build flags as constants and statics, plus one shared instance of itself that is created
 * on first use and kept across scene loads. The Instance getter reuses a component already in the
 * scene, and only when none exists does it make a new GameObject to carry one.
 */
using UnityEngine;

/// <summary>
/// This class tell what ver of code we are using, and isMultiplayer flag.
/// </summary>
public class MySingleton : MonoBehaviour
{
    public const int bundleVersion = 45;

    public const bool isAmazon = false;
    public const bool isFly = false;
    public const string GAME_MODE = "production_ip";
    public static bool isMultiplayer;
    public const bool isForest = false;
    public static bool isMultiplayerEnabled = false;

    private static MySingleton instance;

    public static MySingleton Instance
    {
        get
        {
            // Unity's null check also counts a destroyed component as null, so a destroyed
            // instance gets replaced.
            if (instance == null)
            {
                // Search for existing instance.
                instance = FindObjectOfType<MySingleton>();

                // Create new instance if one doesn't already exist.
                if (instance == null)
                {
                    // Need to create a new GameObject to attach the singleton to.
                    var singletonObject = new GameObject("Singleton");
                    instance = singletonObject.AddComponent<MySingleton>();
                    Debug.Log("[Creating Singleton].");
                }
            }

            // This runs on every access, not only after creation, so an instance found already in
            // a scene also survives scene loads.
            DontDestroyOnLoad(instance);

            // Return instance.
            return instance;
        }
    }
}
