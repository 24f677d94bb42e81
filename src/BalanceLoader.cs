/*
 * Fetches a balance config from a server at startup and, when its version differs from the one
 * stored in PlayerPrefs, downloads each listed balance file into the persistent data folder. Start
 * runs the Initialize coroutine, which reports progress through the UI controller, sets the static
 * Connected flag and, if anyone subscribed, raises OnBalanceLoaded with that flag at the end.
 * TryGetSavePath keeps each server-supplied file name inside the persistent folder before saving.
 * CreateConfig writes a sample config from the editor context menu, and DownloadProjectProperties
 * separately fetches one URL into a file.
 */
using System.Collections;
using System.IO;
using System.Linq;
using GALMEZA.Patterns;
using UnityEngine;

[System.Serializable]
public class BalanceConfig
{
    public int version;
    public string[] BalanceFiles;
}

public class BalanceLoader : MonoBehaviour
{
    [SerializeField]
    private UpdateDataUIController _uiController;
    [SerializeField]
    private BalanceConfig         _balanceConfig;

    public const string SERVER_PATH = "http://balance-server.example";
    public const string OS         = "Android";
    public const string BUNDLE_INDIFICATOR = "com.example.game";

    public const string BUNDLE_FOLDER        = "Balance";
    public const string BALANCE_VERSION      = "4";
    const        string CONFIG               = "BalanceConfig.txt";
    public const string CONFIG_SAVE_NAME     = "_config.txt";
    public const string DOWNLOADED_CONFIG_VERSION_KEY = "CONFIG_VERSION";

    public const string DirectorySeparatorChar = "/";

    /// <summary>Setting: the balance server.</summary>
    public static string ServerUrl = SERVER_PATH;

    public static string FINAL_BALANCE_PATH => ServerUrl + DirectorySeparatorChar + OS + DirectorySeparatorChar + BUNDLE_INDIFICATOR + DirectorySeparatorChar + BUNDLE_FOLDER + DirectorySeparatorChar + BALANCE_VERSION + DirectorySeparatorChar;

    /// <summary>
    /// Holds the enumerator so Start hands StartCoroutine the same instance instead of building a
    /// new one.
    /// </summary>
    IEnumerator _initialize;

    public BalanceLoader(UpdateDataUIController uiController)
    {
        _uiController = uiController;
    }

    [ContextMenu("Create Test Config")]
    public void CreateConfig()
    {
         var data = new BalanceConfig
        {
            version     = 1,
            BalanceFiles = new[] {"BalanceUltimate.db",}
        };

        byte[] bytes = System.Text.Encoding.Default.GetBytes(JsonUtility.ToJson(data)); 
        var   path  = Application.persistentDataPath + DirectorySeparatorChar + "ContentManagerConfigTEST.txt";

        if (File.Exists(path))
            File.Delete(path);

        Debug.Log(path);

        var file = File.Create(path);
        file.Write(bytes, 0, bytes.Length);
        file.Dispose();
    }

    void Start()
    {
        if (_initialize == null)
            _initialize = Initialize();

        StartCoroutine(_initialize);
    }

    IEnumerator Initialize()
    {
        _uiController.SetTitle(Localization.GetTip("Checking internet connection."));
        _uiController.SetMessage(string.Empty);
        
        // The success callback parses the JSON; if parsing throws, the catch only logs, so
        // _balanceConfig keeps whatever value it had before the call.
        yield return Base.WWWLoad(FINAL_BALANCE_PATH + CONFIG, progress => _uiController.UpdateProgress(progress), error => Debug.LogError("[BalanceLoader] -> LoadingConfigError: " + error), (string data) =>
        {
            try
            {
                _balanceConfig = JsonUtility.FromJson<BalanceConfig>(data);
                if (_balanceConfig != null)
                {
                    Connected = true;

                    var json = JsonUtility.ToJson(_balanceConfig);
                    var bytes = json.Select(c => (byte) c).ToArray();
                    // The config is saved back to BalanceConfig.txt in the persistent folder, the
                    // same name as the server file.
                    Base.SaveFile(bytes, Application.persistentDataPath + "/BalanceConfig.txt", Base.SaveMode.Rewrite);
                }
            }
            catch
            {
                if (string.IsNullOrEmpty(data))
                    Debug.LogError("[BalanceLoader] -> Data Lost!");
                else
                    Debug.LogError("[BalanceLoader] -> Data damaged! \n" + data);
            }
        });

        // Checked after the load, so both a download error and unparseable data end up here.
        if (_balanceConfig == null)
        {
            Connected = false;
            _uiController.SetTitle("Fail to load config!");
            Debug.LogError("[BalanceLoader] -> Config loading failed!");
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so on a first run a config with version
        // 1 triggers the download.
        if (Connected && _balanceConfig.version != PlayerPrefs.GetInt(DOWNLOADED_CONFIG_VERSION_KEY))
        {
            var failed = false;
            for (int index = 0; index < _balanceConfig.BalanceFiles.Length; index++)
            {
                string key = _balanceConfig.BalanceFiles[index];
                // Null entries and rejected names are skipped without setting failed, so they do
                // not stop the version from being stored.
                if (key == null)
                {
                    Debug.LogError("[BalanceLoader] -> Incredable strange thing. Balance data.");
                    continue;
                }
                string savePath;
                if (!TryGetSavePath(Application.persistentDataPath, key, out savePath))
                {
                    Debug.LogError("[BalanceLoader] -> Invalid balance file name: " + key);
                    continue;
                }
                // Progress is scaled across all files: with 4 files, index 1 and a reported
                // progress of 0.5, the bar gets (1 + 0.5) / 4 = 0.375. The loop waits for each
                // load, so index and savePath match the current file inside the callbacks.
                yield return Base.WWWLoad(FINAL_BALANCE_PATH + key,
                    progress => _uiController.UpdateProgress((index + progress) / _balanceConfig.BalanceFiles.Length), 
                    error => { failed = true; Debug.LogError("[BalanceLoader] -> LoadingBundleError: " + key + " Error: " + error); },
                    (byte[] data) =>
                    {
                        Debug.LogError("[BalanceLoader] -> Loaded: " + key);
                        Base.SaveFile(data, savePath, Base.SaveMode.Rewrite);
                    });
            }

            // A failed file keeps the old version, so the next start downloads again.
            if (!failed)
                PlayerPrefs.SetInt(DOWNLOADED_CONFIG_VERSION_KEY, _balanceConfig.version);
        }

        // Hides the UI when connected and leaves it visible in the offline state otherwise.
        _uiController.SetTitle(Connected ? "Download Complete" : "Unable to connect to the internet");
        _uiController.gameObject.SetActive(!Connected);

        if (!Connected)
            _uiController.SetStateOffline(true);

        if (OnBalanceLoaded != null)
            OnBalanceLoaded.Invoke(Connected);
    }

    public static event System.Action<bool> OnBalanceLoaded;

    /// <summary>
    /// Resolves the combined path and accepts it only if it still starts with the root: with root
    /// "/data/" and name "../a.db" the result "/a.db" is rejected. The trailing separator keeps a
    /// sibling such as "/data2" from matching "/data". Any exception from Path yields false.
    /// </summary>
    private static bool TryGetSavePath(string baseFolder, string name, out string path)
    {
        path = null;
        try
        {
            var root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, name));
            if (!full.StartsWith(root, System.StringComparison.Ordinal))
                return false;
            path = full;
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public IEnumerator DownloadProjectProperties(string finalUrl, string savePath, string saveName)
    {
        Debug.Log(string.Format("Download {0} started", finalUrl));

        // Polled once per frame until done; on error the request is disposed and nothing is saved.
        var request = new WWW(finalUrl);

        while (!request.isDone)
            yield return null;

        if (request.error != null)
        {
            Debug.LogError("LoadingBundle  ERROR " + finalUrl + " " + request.error);
            request.Dispose();
            yield break;
        }

        // savePath and saveName are joined with no separator, so savePath must already end with
        // one.
        Base.SaveFile(request.bytes, savePath + saveName, Base.SaveMode.Rewrite);
        request.Dispose();

        Debug.Log(string.Format("Download {0} finished", finalUrl));
    }

    /// <summary>
    /// Static and shared by all instances; set true only when the config parses to a non-null
    /// object.
    /// </summary>
    public static bool Connected = false;
}
