/*
 * Keeps the island scenes near the player loaded additively. Island rows come from a cached
 * balance table. When the player's ground-plane position moves more than changeStep * segmentScale
 * from the last check, ChangeWorld splits islands into ones to load, queued in ToLoadScenes, and
 * ones to drop, listed in scenesToRemove and unloaded on the next Update. AddScene works through
 * the queue and asks the player before fetching a bundle that is not loaded, loading or cached.
 * SceneLoaded removes finished scenes from the queue, and the player's character controller stays
 * disabled from spawn until the queue drains.
 */
using AssetBundles;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using GALMEZA.Game.Person;
using GALMEZA.Game;
using GALMEZA.Reusable.SceneLoader;
using GALMEZA.Patterns;
/// <summary>
/// One island row. Root and Size are kept as the raw strings and are parsed by Base.ToVector into
/// IslandRoot and IslandSize whenever they are set, with Vector3.zero passed as the fallback.
/// </summary>
[Serializable]
public class SeamlessWorld
{
	public string _sceneName;
	private string _root;
	public Vector3 IslandRoot;
	private string _size;
	public Vector3 IslandSize;
	public string SceneName
	{
		get
		{
			return _sceneName;
		}
		set
		{
			_sceneName = value;
		}
	}
	/// <summary>
	/// Lower-cased SceneName, so scene "IslandA" is bundle "islanda". Bundle checks and
	/// notLoadBundles use this form, while loaded-scene lookups and unload requests use SceneName.
	/// </summary>
	public string BundleName
	{
		get
		{
			return SceneName.ToLower();
		}
	}
	public string Root
	{
		get
		{
			return _root;
		}
		set
		{
			IslandRoot = Base.ToVector(value, Vector3.zero);
			_root = value;
		}
	}
	public string Size
	{
		get
		{
			return _size;
		}
		set
		{
			IslandSize = Base.ToVector(value, Vector3.zero);
			_size = value;
		}
	}

	/// <summary>
	/// IslandSize.x truncated to an int (50.9 gives 50). The distance checks use it, with z, for
	/// the centre offset and as extra reach added to the radius.
	/// </summary>
	public int x
	{
		get
		{
			return (int)IslandSize.x;
		}
	}

	public int z
	{
		get
		{
			return (int)IslandSize.z;
		}
	}
	public bool IsBundle { get; set; }
}
public class LocationManager_v2 : MonoBehaviour
{
	public static LocationManager_v2 instance;
	[Header("Игрок:")]
	public Transform player;
	[Header("Корректор пивота:")]
	public Vector3 offSet;
	[Header("Сцены:")]
	public List<SeamlessWorld> segments = new List<SeamlessWorld>();
	[Header("Размер сегмента:")]
	public float segmentScale = 100f;
	[Header("Шаг проверки (сколько сегментов):")]
	public float changeStep = 1f;
	[Header("Обзор (сколько сегментов):")]
	public float visibilityRadius = 250f;
	/// <summary>
	/// Update only starts a world change while this is zero.
	/// </summary>
	public int newCubes;
	/// <summary>
	/// Ground-plane position of the last world check. The movement threshold is measured from here.
	/// </summary>
	private Vector3 oldPos;
	/// <summary>
	/// Queue of scenes still to load. While it is non-empty, Update starts no new world change.
	/// Entries leave the queue in SceneLoaded, or in AddScene when the scene is already loaded,
	/// declined or unreachable offline.
	/// </summary>
	public List<SeamlessWorld> ToLoadScenes = new List<SeamlessWorld>();
	private List<string> scenesToRemove = new List<string>();
	/// <summary>
	/// Bundles the player refused in the dialog. Entries are only added here, so a refused island
	/// is skipped for as long as this component lives.
	/// </summary>
	public List<string> notLoadBundles = new List<string>();
	/// <summary>
	/// When an out-of-range island has an entry here, its objects are destroyed and the entry
	/// removed, instead of queueing the scene for unload.
	/// </summary>
	private Dictionary<SeamlessWorld, GameObject[]> fogs = new Dictionary<SeamlessWorld, GameObject[]>();
	private List<Scene> LoadedScenes = new List<Scene>();
	protected bool _isKinematicPlayer;
	private bool reciveMarker;
	/// <summary>
	/// Registers the singleton, reloads the island table and subscribes to spawn and scene-load
	/// events. OnDisable undoes both subscriptions.
	/// </summary>
	private void OnEnable()
	{
		instance = this;
		GetMap();
		PlayerStats.OnPlayerStart += OnLevelLoaded;
		SceneManager.sceneLoaded += SceneLoaded;
	}

	private void OnDisable()
	{
		PlayerStats.OnPlayerStart -= OnLevelLoaded;
		SceneManager.sceneLoaded -= SceneLoaded;
	}
	public static event Action<string> OnSceneLoaded;
	public static event Action<string> OnSceneUnloaded;
	/// <summary>
	/// oneScene records whether the queue was empty before this load, so a scene loaded from
	/// elsewhere never releases the player. Example: with A and B queued, loading A leaves one
	/// entry, and loading B empties a non-empty queue, which re-enables the controller.
	/// </summary>
	public void SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		var oneScene = ToLoadScenes.Count == 0;

		Debug.Log("<color=green> SceneLoaded " + scene.name + "</color>");
		// The name match ignores case, and every queued entry with that name is removed, each
		// raising OnSceneLoaded.
		var list = ToLoadScenes.Where((obj) => { return string.Equals(obj.SceneName, scene.name, StringComparison.CurrentCultureIgnoreCase); }).ToList<SeamlessWorld>();
		foreach (var item in list)
		{
			if (OnSceneLoaded != null)
			{
				OnSceneLoaded(item.SceneName);
			}
			ToLoadScenes.Remove(item);
		}

		if(IsKinematicPlayer && !oneScene && ToLoadScenes.Count == 0)
		{
			IsKinematicPlayer = false;
		}
	}
	public void GetMap()
	{
		segments.Clear();
		// WaitButton stalls until this table is non-empty.
		segments = DataBaseManager.BalanceDataBase.GetCachedTableOrCreate<SeamlessWorld>();
	}

	void Update()
	{
		if (player == null)
			return;


		// Example: with changeStep 1 and segmentScale 100, a move of more than 100 units is
		// needed. Height is ignored, and no check starts while loads are pending.
		if (Vector3.Distance(GetProectedPosition(player.position), oldPos) > changeStep * segmentScale && newCubes == 0 && ToLoadScenes.Count == 0)
		{
			ChangeWorld();
		}
		// Runs every frame to process names that ChangeWorld put into scenesToRemove.
		UnloadScenes();
	} 
	/// <summary>
	/// Only scenes that are actually loaded are unloaded, but OnSceneUnloaded fires for every
	/// listed name.
	/// </summary>
	void UnloadScenes()
	{
		for (int i = 0; i < scenesToRemove.Count; i++)
		{
			if (SceneManager.GetSceneByName(scenesToRemove[i]).isLoaded)
			{
				SceneManager.UnloadSceneAsync(scenesToRemove[i]);
			}
			if (OnSceneUnloaded != null)
			{
				OnSceneUnloaded(scenesToRemove[i]);
			}
			scenesToRemove.Remove(scenesToRemove[i]);
		}
	}

	/// <summary>
	/// Runs when the player spawns. The controller is disabled before the coroutine loads the
	/// islands around the spawn point.
	/// </summary>
	void OnLevelLoaded()
	{
        IsKinematicPlayer = true;
        StartCoroutine(WaitButton());
    }
	/// <summary>
	/// player is assigned only at the end, so Update's movement tracking starts only after the
	/// first load. Passing isSave true makes AddScene skip the download prompt when offline.
	/// </summary>
	IEnumerator WaitButton()
    {
		while (segments.Count == 0)
		{
			yield return null;
		}

		Transform playerTransform = PersonInput.Instance.transform;

        oldPos = GetProectedPosition(playerTransform.position);
        var ws = FindScenesToLoad(oldPos);
        if (ws.Length > 0)
        {
            yield return AddScene(ws, true);
        }
        else
        {
            IsKinematicPlayer = false;
        }

        player = playerTransform;
    }
	/// <summary>
	/// Setting this to true disables PersonInput's character controller, and setting it to false
	/// enables it again.
	/// </summary>
	private bool IsKinematicPlayer
    {
		get => _isKinematicPlayer;
		set 
		{
			_isKinematicPlayer = value;
			PersonInput.Instance._controller.Cc.enabled = !value;
		}
	}
	/// <summary>
	/// Appends every island in reach to ToLoadScenes without clearing it, and returns the whole
	/// queue.
	/// </summary>
	SeamlessWorld[] FindScenesToLoad(Vector3 oldPos)
	{
		foreach (var ws in segments)
		{
			// Example: root (2,0,3), scale 100, x 60 and z 40 give centre (230,0,320). That island
			// is queued if it lies within 250 + 60 = 310 units.
			var center = ws.IslandRoot * segmentScale + new Vector3(ws.x, 0, ws.z) / 2f;
			Debug.Log(center);
			if (Vector3.Distance(oldPos, center) > visibilityRadius + ws.x)
			{
				continue;
			}
			ToLoadScenes.Add(ws);
		}

		Debug.Log(ToLoadScenes.Count + "FOUND ISLADS TO LOAD");
		return ToLoadScenes.ToArray();
	}

	/// <summary>
	/// Rebuilds the removal list, then queues unloaded islands that are in range and removes or
	/// defogs those out of range. It then starts AddScene on a snapshot of the queue.
	/// </summary>
	void ChangeWorld()
	{
		scenesToRemove.Clear();
		oldPos = GetProectedPosition(player.position);
		// Every world change resets the radius to 200, replacing the inspector value used for the
		// first load.
		visibilityRadius = 200;
		foreach (var ws in segments)
		{
			var center = ws.IslandRoot * segmentScale + new Vector3(ws.x, 0, ws.z) / 2f;
			if (Vector3.Distance(oldPos, center) < visibilityRadius + ws.x)
			{
				if (SceneManager.GetSceneByName(ws.SceneName).isLoaded)
				{
					continue;
				}
				ToLoadScenes.Add(ws);
			}
			else
			{
				// Matches by BundleName rather than by reference.
				var fogged = fogs.Keys.FirstOrDefault((x) => { return x.BundleName == ws.BundleName; });
				if (fogged != null)
				{
					foreach (var item in fogs[fogged])
					{
						Destroy(item);
					}
					fogs.Remove(fogged);
				}
				else
				{
					// An unload is queued even if the scene is not loaded, because UnloadScenes
					// checks isLoaded before unloading.
					scenesToRemove.Add(ws.SceneName);
				}
			}
		}
		StartCoroutine(AddScene(ToLoadScenes.ToArray()));
	}
	/// <summary>
	/// Zeroing y keeps jumps and slopes from counting as movement between islands.
	/// </summary>
	Vector3 GetProectedPosition(Vector3 position)
	{
		var projected = position;
		projected.y = 0;
		return projected;
	}

	/// <summary>
	/// Handles each scene in turn: an optional prompt, then a wait for the loaders, then one of
	/// four branches. Loads that are still pending when the loop ends release the player through
	/// SceneLoaded or the bundle callback.
	/// </summary>
	IEnumerator AddScene(SeamlessWorld[] scenesToLoad, bool isSave = false)
	{
		AssetBundleManager.DebugLoadedBundles();

		foreach (var scene in scenesToLoad)
		{
			Debug.LogError(string.Format("[Location Manager] Scene Name: {0}, Distance: {1}, Radius: {2}", scene.BundleName, Vector3.Distance(oldPos, scene.IslandRoot), visibilityRadius + scene.x));

			if (scene.IsBundle && !AssetBundleManager.IsBundleLoaded(scene.BundleName) && !AssetBundleManager.IsBundleLoading(scene.BundleName) &&
				!notLoadBundles.Contains(scene.BundleName) && !AssetBundleManager.IsBundleCached(scene.BundleName))
			{
				// On the first load while offline, no prompt appears. Otherwise the player is
				// always asked.
				if (Base.CheckInternetConnection() || !isSave)
				{
					yield return ShowMessage(scene.BundleName);
				}
			}
			
			// This check runs after the prompt, so a "no" answer skips the island in the same
			// pass.
			if(!notLoadBundles.Contains(scene.BundleName))
			{
				while (!BundlesLoader.Instance)
				{
					yield return null;
				}
				
				if (SceneManager.GetSceneByName(scene.SceneName).isLoaded)
				{
					ToLoadScenes.Remove(scene);
				}
				else if (!scene.IsBundle)
				{
					while (!SceneLoader.Instance)
					{
						yield return null;
					}
					Debug.Log("scene.isBundle LoadSceneAnync " + scene.SceneName);
					// The load is not awaited. SceneLoaded later removes the queue entry.
					SceneLoader.Instance.LoadSceneAsync(scene.SceneName, LoadSceneMode.Additive);
				}
				else if (AssetBundleManager.IsBundleCached(scene.BundleName) || Base.CheckInternetConnection())
				{
					Debug.LogError(" ContentManager LoadSceneAnync");
					// The load is awaited, and its callback re-enables the controller.
					yield return BundlesLoader.Instance.LoadSceneAnync(scene.SceneName, scene.BundleName, LoadSceneMode.Additive, () => IsKinematicPlayer = false);
				}
				else
				{
					Debug.LogError("Remove(scene) " + scene.SceneName);
					// The island cannot be fetched, so it is dropped from the queue. Otherwise the
					// queue would keep Update from ever changing the world again.
					ToLoadScenes.Remove(scene);
				}
			}
			else if (ToLoadScenes.Contains(scene))
			{
				ToLoadScenes.Remove(scene);
			}
		}

		// Covers passes where every scene was skipped, already loaded or removed.
		if (ToLoadScenes.Count == 0)
			IsKinematicPlayer = false;
	}
	#region Messages
	/// <summary>
	/// Only the flag matters here, and the answer is just logged. A refusal is recorded by the
	/// cancel callback.
	/// </summary>
	void ReciveMessage(bool answer)
	{
		Debug.LogWarning("ReciveMessage " + answer);

		reciveMarker = true;
	}
	/// <summary>
	/// Waits for the dialog to exist, shows a yes/no prompt, then blocks until either button sets
	/// reciveMarker. The cancel button adds the bundle to notLoadBundles before the coroutine
	/// resumes.
	/// </summary>
	IEnumerator ShowMessage(string bundleName)
	{
		Debug.LogWarning("ShowMessage");
		while (!ErrorDialog.Instance)
		{
			yield return null;
		}
		ErrorDialog.Instance.SetError(string.Empty, $"Congratulations! You have found new island. Do you want to load it?", () =>
		{
			GoogleAnalyticsService.SendEvent("Interface", "Load Island okButton", "LoadingIslands");
			ReciveMessage(true);
			ErrorDialog.Instance.SetActive(false);

		}, () =>
		{
			GoogleAnalyticsService.SendEvent("Interface", "Load Island canselButton", "LoadingIslands");
			ReciveMessage(false);
			notLoadBundles.Add(bundleName);
			ErrorDialog.Instance.SetActive(false);
		});
		// The flag is reset afterwards so the next prompt waits again.
		while (!reciveMarker)
		{
			yield return null;
		}
		reciveMarker = false;
	}
	#endregion
}
