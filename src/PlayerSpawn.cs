/*
 * When the scene starts, this places the player prefab at this object's pose. During a new game
 * whose opening cutscene isn't finished, it instead loads that cutscene scene additively, unless
 * it is already loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSpawn : SingletonMonoBehaviour<PlayerSpawn>
{
    [SerializeField]
    private GameObject _prefab;

    private void Start()
    {
        Debug.Log("MySingleton.isNewGame " + GlobalGameManager.IsNewGame);
        if (!GlobalGameManager.IsNewGame || Cutscenes.NewGameCutscene.IsDone)
        {
            Spawn(transform.position, transform.rotation);
        }
        else if (!SceneManager.GetSceneByName("NewGameCutscene").isLoaded)
        {
            SceneManager.LoadScene("NewGameCutscene", LoadSceneMode.Additive);
        }
    }

    [ContextMenu("SpawnPlayer")]
    public Transform Spawn(Vector3 position, Quaternion rotation)
    {
        var player = Instantiate(_prefab, position, rotation);
        // The new object is moved into the scene named GameScene, whichever scene Instantiate
        // placed it in.
        SceneManager.MoveGameObjectToScene(player, SceneManager.GetSceneByName("GameScene"));
        return player.transform;
    }
}
