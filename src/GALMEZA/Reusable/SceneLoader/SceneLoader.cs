/*
 * Queues scene names and loads them additively behind a panel with a progress slider. Instance
 * finds the loader in the hierarchy, or loads "loadingScene" to create it. The static Loading
 * coroutines poll until it exists. LoadSceneAsync adds PairStringOperation entries, and one
 * LoadLevel coroutine drives them each frame. It starts a build load for each entry and falls back
 * to a BundlesLoader coroutine when no operation comes back. An entry leaves the queue when its
 * operation is done or when sceneLoaded reports its name. The panel is hidden once the queue is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GALMEZA.Reusable.SceneLoader
{
	public class SceneLoader:MonoBehaviour
	{
		static bool isLoading = false;

		/// <summary>
		/// store instance.
		/// </summary>
		static SceneLoader _instance;

		public static bool _isActive = false;
		public static bool IsActive;
		[SerializeField] private GameObject Panel;

		public Slider loadingProgress;

		/// <summary>
		/// our loading coroutine's holder.
		/// </summary>
		[System.Obsolete(" Use: private IEnumerator loading" )]
		IEnumerator _loading = null;

		/// <summary>
		/// scenes to be loaded, maybe this should be serialized
		/// </summary>
		List< PairStringOperation > m_scenesToLoad = new List< PairStringOperation >();
		public const string bunldeName = "gamecore";

		/// <summary>
		/// scenes loaded.
		/// </summary>
		List< PairStringOperation > _loaded = new List< PairStringOperation >();

		public static string Name
		{
			get { return "loadingScene"; }
		}

		/// <summary>
		/// Get the instance of the scene loader
		/// </summary>
		public static SceneLoader Instance
		{
			get
			{
				if( _instance == null )
				{
					//try to get it if it already exists, this is important when you enter the scene from the editor
					_instance = GameObject.FindObjectOfType< SceneLoader >();
				}
				// The isLoading flag keeps repeated reads from loading "loadingScene" twice. Until
				// _contentManagerLoaded fires, this returns null.
				if( _instance == null && !isLoading )
				{
					isLoading = true;
					SceneManager.sceneLoaded += _contentManagerLoaded;
					SceneManager.LoadScene( Name, LoadSceneMode.Additive );
					Debug.LogWarning( "[ContentManager] Instance Loading Scene : " + Name );

				}

				return _instance;
			}
		}

		public static IEnumerator Loading( string[] scenesToLoad )
		{
			while( Instance == null )
			{
				yield return null;
			}
			foreach( string sceneToLoad in scenesToLoad )
			{
				Instance.LoadSceneAsync( sceneToLoad, LoadSceneMode.Additive );
			}
		}
		public static IEnumerator Loading( string sceneToLoad, Action OnFinite = null )
		{
			while( Instance == null )
			{
				yield return null;
			}
			Instance.LoadSceneAsync( sceneToLoad );
			// If the scene was already loaded, LoadSceneAsync queues nothing and this wait passes
			// at once.
			yield return new WaitUntil( () => SceneManager.GetSceneByName( sceneToLoad ).isLoaded );
			if( OnFinite != null )
				OnFinite();
		}

		public static void LoadSceneNoManage( string sceneName, LoadSceneMode mode = LoadSceneMode.Additive )
		{
			var scene = SceneManager.GetSceneByName( sceneName );
			if( !scene.isLoaded )
				SceneManager.LoadScene( sceneName, mode );

		}

		public void LoadScene( string sceneName )
		{
			SceneManager.LoadScene( sceneName, LoadSceneMode.Single );
		}
		public void AddOperaion( string sceneName, LoadSceneMode mode = LoadSceneMode.Additive )
		{
			// When the scene is already queued, clearing bundleLoading lets LoadLevel's next pass
			// retry it. Otherwise the scene is loaded immediately, outside the queue and panel.
			var queued = _scenesToLoad.FirstOrDefault( x => x.sceneName == sceneName );
			if( queued != null )
			{
				queued.bundleLoading = null;
			}
			else
			{
				SceneManager.LoadScene( sceneName, mode );
			}
		}
		public List< PairStringOperation > _scenesToLoad
		{
			get
			{
				return m_scenesToLoad;
			}
			set
			{
				m_scenesToLoad = value;
			}
		}

		/// <summary>
		/// Load a scene async over the time using coroutine.
		/// </summary>
		/// <param name="sceneName">name of the scene to be loaded.</param>
		public void LoadSceneAsync( string sceneName, LoadSceneMode mode = LoadSceneMode.Additive )
		{
			if( string.IsNullOrEmpty( sceneName ) )
			{
				Debug.LogError( "sceneName == null" );
				return;
			}
			Scene scene = SceneManager.GetSceneByName( sceneName );
			// This skips scenes that are already loaded or already queued, so duplicate requests
			// are ignored.
			if( !scene.isLoaded &&
				_scenesToLoad.All(
				x => x.sceneName != sceneName
				) )
			{
				_scenesToLoad.Add( new PairStringOperation( sceneName ) { mode = mode } );
				IsActive = m_scenesToLoad.Count != 0;
				Panel.SetActive( IsActive );
				// Only one LoadLevel runs at a time. Entries added while it runs are picked up on
				// its next pass, because it re-reads the list each frame.
				if( loading == null )
				{
					loading = LoadLevel();
					StartCoroutine( loading );
				}
			}
		}

		/// <summary>
		/// Subscribe our ListenLoadScenes to scene manager events.
		/// </summary>
		public void OnEnable()
		{
			SceneManager.sceneLoaded += ListenLoadScenes;
			if( _scenesToLoad.Count == 0 )
				Panel.SetActive( false );
		}

		/// <summary>
		/// unsubscribe ListenLoadScenes.
		/// </summary>
		public void OnDisable()
		{
			SceneManager.sceneLoaded -= ListenLoadScenes;
		}

		/// <summary>
		/// Fires when a new scene is loaded (from unity 5.6^)
		/// </summary>
		/// <param name="scene">scene loaded</param>
		/// <param name="mode">load mode</param>
		void ListenLoadScenes( Scene scene, LoadSceneMode mode )
		{
			GoogleAnalyticsService.SendScreen("Level_"+scene.name);
			
			// The names are compared case-insensitively. This is the only way bundle-loaded
			// entries leave the queue, since they never get an operation to mark as done.
			_scenesToLoad.RemoveAll( x => string.Equals( x.sceneName.ToLower(), scene.name.ToLower() ) );
			Debug.Log( "[SceneLoaded] " + scene.name + _scenesToLoad.Count );
			foreach( PairStringOperation queued in _scenesToLoad )
			{
				Debug.Log( "[SceneLoaded] stringOperation: " + queued.sceneName );
			}
			if( _scenesToLoad.Count == 0 )
				Panel.SetActive( false );
		}


		private IEnumerator loading
		{
			get
			{
				return _loading;
			}
			set
			{
				_loading = value;
			}
		}

		/// <summary>
		/// Iterates over scenes to be loaded and load them.
		/// </summary>
		IEnumerator LoadLevel()
		{
			IsActive = _scenesToLoad.Count > 0;
			var progress = 0f;
			while( _scenesToLoad.Count > 0 )
			{
				for( int i = 0; i < _scenesToLoad.Count; i++ )
				{
					if( _scenesToLoad[i].bundleLoading == null && _scenesToLoad[i].operation == null )
					{
						// A build load starts only for entries with neither an operation nor a
						// bundle coroutine.
						_scenesToLoad[i].operation = SceneManager.LoadSceneAsync( _scenesToLoad[i].sceneName, _scenesToLoad[i].mode );
						Debug.Log( String.Format( "[Start Level Loading: {0}]", _scenesToLoad[i].sceneName ) );
					}
					// This passes only when the call above returned no operation. The scene is
					// then loaded through the bundle coroutine instead.
					if( _scenesToLoad[i].operation == null && _scenesToLoad[i].bundleLoading == null )
					{
						Debug.Log( String.Format( "[Start Level Loading: bundleLoading " + _scenesToLoad[i].sceneName ) );
						_scenesToLoad[i].bundleLoading = LoadLevelFromBundle( _scenesToLoad[i].sceneName, _scenesToLoad[i].mode );
						StartCoroutine( _scenesToLoad[i].bundleLoading );
					}

					if( _scenesToLoad[i].operation != null )
					{
						if( _scenesToLoad[i].operation.isDone )
						{
							Debug.Log( String.Format( "[Scene Loaded: {0}]", _scenesToLoad[i].sceneName ) );
							_loaded.Add( _scenesToLoad[i] );
						}
						else
						{
							// The slider shows the progress of the last unfinished operation in
							// list order. For example, entries at 0.3 and then 0.7 display 0.7.
							progress = _scenesToLoad[i].operation.progress;
						}
					}
				}

				// Removal waits until after the indexed loop, so the list does not shift while it
				// is being walked.
				for( int i = 0; i < _loaded.Count; i++ )
				{
					_scenesToLoad.Remove( _loaded[i] );
					Debug.Log( String.Format( "[Scene To Load: {0}]", _scenesToLoad.Count ) );

				}
				IsActive = m_scenesToLoad.Count != 0;
				Panel.SetActive( IsActive );
				_loaded.Clear();
				loadingProgress.value = progress;

				yield return null; // loop at each frame.
			}

			IsActive = _scenesToLoad.Count > 0;
			// Clearing the holder lets the next LoadSceneAsync start a fresh LoadLevel coroutine.
			loading = null;
		}

		public IEnumerator LoadLevelFromBundle( string sceneName, LoadSceneMode mode )
		{
			yield return BundlesLoader.Instance.LoadSceneAnync( sceneName, bunldeName, mode );
		}

		/// <summary>
		/// The delegate is static so it can unsubscribe itself. It grabs the instance only when the
		/// loaded scene is "loadingScene".
		/// </summary>
		static UnityEngine.Events.UnityAction< Scene, LoadSceneMode > _contentManagerLoaded =
				new UnityEngine.Events.UnityAction< Scene, LoadSceneMode >( ( Scene scene, LoadSceneMode mode ) =>
				{
					if( scene.name == Name )
					{
						SceneManager.sceneLoaded -= _contentManagerLoaded;
						_instance = GameObject.FindObjectOfType< SceneLoader >();
						Debug.LogWarning( "[ContentManager] Instance Loading Scene Finished!" );
						isLoading = false;
					}
				} );
	}
}
