/*
 * Provides Remote Config strings with a local fallback. Start first applies defaults, taken from
 * the XML file saved in persistentDataPath when it exists and from the built-in dictionary
 * otherwise, then starts a fetch. Update polls the task on the main thread. On success,
 * FetchComplete activates the fetched values and saves every key to the file, so the next run
 * starts from them. On failure it reapplies the defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using GALMEZA.Patterns;
using static GALMEZA.Patterns.Base;
using System.Linq;
using System;
using System.Threading.Tasks;

public class FirebaseRemoteConfig : GALMEZA.Patterns.Singleton<FirebaseRemoteConfig> {
    /// <summary>
    /// This is what GetString reads while Firebase reports no keys; an absent key there throws
    /// KeyNotFoundException. LoadFromFile replaces it with the saved pairs.
    /// </summary>
    private static Dictionary<string, object> _defaultsValues = new Dictionary<string, object>() {
        {"production_ip", "http://203.0.113.10:8090"},
        {"statistics_ip", "http://203.0.113.20"}
    };


    public const string SAVE_PATH = "/RemoteConfig";

    /// <summary>
    /// Non-null while a fetch is in flight, which makes Fetch return early. FetchComplete sets it
    /// back to null.
    /// </summary>
    private Task _fetch;

    public Pair[] SettedPairs;

    public static bool IsInited
    {
        get
        {
            // True before any fetch as long as the fallback dictionary has entries.
            return Firebase.RemoteConfig.FirebaseRemoteConfig.Keys.Any() || _defaultsValues.Any();
        }
    }
    
    private void Start()
    {

        SetDefaults();

        Fetch();
    }
    
    private void Fetch()
    {
        if (_fetch != null)
            return;

        // A zero cache expiration asks for fresh values; the server may still throttle the
        // request.
        _fetch = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
    }

    // The finished fetch is handled on the main thread, where Unity's APIs may be called.
    private void Update()
    {
        if (_fetch != null && _fetch.IsCompleted)
            FetchComplete(_fetch);
    }

    public static String GetString(String key) {
        if (Firebase.RemoteConfig.FirebaseRemoteConfig.Keys.Any())
            return Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).StringValue;
        else
            return _defaultsValues[key] as string;
    }

    private void SetDefaults()
    {
        // Saved values from an earlier successful fetch take priority over the built-in defaults.
        if (!this.LoadFromFile()) {
            Debug.LogWarning("[Remote Config] Settings Defaults");
            Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(_defaultsValues);
        }
        Log();
    }

    private void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("[Remote Config] Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("[Remote Config] Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        // Takes the outcome from Info.LastFetchStatus, not from the task, so cancelled or faulted
        // tasks still go through this switch.
        var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:

                // Activation comes first so that SaveToFile reads the fetched values rather than
                // the old ones.
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                SaveToFile();
                Debug.Log("[Remote Config] Remote data loaded and ready.");
                Log();
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("[Remote Config] Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("[Remote Config] Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                // Keeps serving the file or built-in values after a failed fetch.
                SetDefaults();
                break;
            case LastFetchStatus.Pending:
                Debug.Log("[Remote Config] Latest Fetch call still pending.");
                break;
        }
        // Without this, Update would handle the same finished task every frame.
        _fetch = null;
    }

    [ContextMenu("Log Keys")]
    private void Log() {
        Debug.Log("[Remote Config] Keys " + Firebase.RemoteConfig.FirebaseRemoteConfig.Keys.Count());
        foreach (var key in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys) {
            Debug.Log(key + " " + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).StringValue);
        }
    }

    private void SaveToFile() {
        Debug.Log("[RemoteConfig]  SaveToFile ");

        Pair[] pairs = new Pair[Firebase.RemoteConfig.FirebaseRemoteConfig.Keys.Count()];

        int index = 0;
        foreach (var key in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys) {
            pairs[index] = new Pair(key, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).StringValue);
            index++;
        }

        // If there are no keys, the previous file and SettedPairs are left as they were.
        if (pairs.Length == 0) {
            return;
        }
        
        SettedPairs = pairs;
        
        XmlSerial.WriteXml(Application.persistentDataPath + SAVE_PATH, new PairArray(pairs));
        
        Log();
    }

    private bool LoadFromFile() {

        Debug.Log("[RemoteConfig]  File.Exists " + System.IO.File.Exists(Application.persistentDataPath + SAVE_PATH));
        if (!System.IO.File.Exists(Application.persistentDataPath + SAVE_PATH)) {
            return false;
        }

        var remoteSettings = XmlSerial.ReadXml<PairArray>(Application.persistentDataPath + SAVE_PATH);

        SettedPairs = remoteSettings.pairs;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        foreach (var pair in remoteSettings.pairs) {
            // Dictionary.Add throws if the file holds the same key twice.
            dict.Add(pair.key, pair.value);
        }

        // From here on, GetString falls back to the saved values instead of the built-ins.
        _defaultsValues = dict;

        Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(dict);

        return true;
    }
}
