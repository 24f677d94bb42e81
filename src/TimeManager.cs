/*
 * Keeps a game clock anchored to the Date header of a web response. GetTime parses that header
 * into _currentDateTime, and its setter records Time.unscaledTime so that CurrentDateTime adds the
 * unscaled seconds elapsed since then. Until a fetch succeeds, SetDefault restores the last saved
 * time from SafePlayerPrefs. A successful fetch records the first launch, saves the time, sets
 * IsInited and raises OnTimeInited. The class also tracks pause priorities, which decide whether a
 * SetTimeScale call may change Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using GALMEZA.Game.SaveLoadModule;
using SmartLocalization;
using UnityEngine;


public class TimeManager : MonoBehaviour
{
    public static Action<DateTime> OnTimeUpdate = (DateTime time) => { Debug.Log (time); };

    static DateTime _currentDateTime
    {
        get { return m_currentDateTime; }
        set
        {
            m_currentDateTime = value;
            setTime = Time.unscaledTime;
        }
    }

    public static DateTime CurrentDateTime
    {
        get
        {
            // Example: if the time was set to 12:00:00 at unscaledTime 10, a read at unscaledTime
            // 70 returns 12:01:00; Time.timeScale has no effect on this.
            return _currentDateTime.AddSeconds (Time.unscaledTime - setTime);
        }
    }
    public static float setTime = 0f;
    static DateTime m_currentDateTime;

    public static bool IsInited;

    public const string FIRST_LAUNCH_KEY = "FIRST_LAUNCH_KEY";
    public const string TIME_KEY = "TIME_MANAGER";

    /// <summary>Setting: the web server whose Date header sets the clock.</summary>
    public static string TimeServerUrl = "http://www.microsoft.com";

    private IEnumerator _getTime;

    private void Awake()
    {
        SetDefault();
        // _getTime is non-null while a request is running, so a second start is skipped.
        if (_getTime != null) return;

        _getTime = GetTime();
        StartCoroutine(GetTime());
    }

    public static void RegisterFirstLaunch()
    {
        // The first launch is recorded only for a player with no save and no stored first-launch
        // time.
        if (!SaveController.IsAnySaveExist () && !PlayerPrefs.HasKey(FIRST_LAUNCH_KEY))
        {
            PlayerPrefs.SetString(FIRST_LAUNCH_KEY, CurrentDateTime.ToString());
        }
    }

    public static DateTime GetFirstLaunchTime()
    {
        // When no time is stored, the current time is saved and returned, so every later call
        // returns that same moment.
        if (PlayerPrefs.HasKey (FIRST_LAUNCH_KEY))  
            return DateTime.Parse (PlayerPrefs.GetString (FIRST_LAUNCH_KEY));
        else
        {
            PlayerPrefs.SetString(FIRST_LAUNCH_KEY, CurrentDateTime.ToString());
            Debug.LogError ("!HasKey(FIRST_LAUNCH_KEY)");
            return CurrentDateTime;
        }
    }

    void OnApplicationPause (bool state)
    {
        // state is false when the app resumes, so the clock is refetched after every pause.
        if (!state)
        {
            if (_getTime != null) return;

            _getTime = GetTime ();
            StartCoroutine (GetTime ());
        }
    }

    public IEnumerator GetTime()
    {
        var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(TimeServerUrl);
        var responseTask = myHttpWebRequest.GetResponseAsync();
        while (!responseTask.IsCompleted)
            yield return null;

        WebResponse response = null;
        try
        {
            response = responseTask.Result;
        }
        catch (Exception)
        {
            // Clearing _getTime lets the next resume retry; IsInited keeps its previous value.
            _getTime = null;
            Debug.LogError("Cant connect to time server;");
            yield break;
        }

        var todaysDates = response.Headers["date"];
        response.Close();
        // The header uses the fixed English GMT form, so it is parsed with the invariant culture.
        // AssumeUniversal without AdjustToUniversal turns the result into local time.
        _currentDateTime = DateTime.ParseExact(todaysDates, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
        
        RegisterFirstLaunch();
        Serrialize();
        IsInited = true;
        OnTimeInited?.Invoke ();
        _getTime = null;
    }

    public static event Action OnTimeInited;

    public void Serrialize()
    {
        Debug.Log ("[TimeManager] -> Serrialize " + _currentDateTime.ToString ());
        SafePlayerPrefs.SetString(TIME_KEY, _currentDateTime.ToString());
    }

    public void SetDefault()
    {
        // Restores the saved time only before a fetch succeeds. Without a saved value, the
        // fallback is CurrentDateTime as it stands at that moment.
        if (!IsInited)
            _currentDateTime = DateTime.Parse(SafePlayerPrefs.GetString(TIME_KEY, CurrentDateTime.ToString()));
    }

    /// <summary>
    /// One entry per active pause request. Duplicates are kept, and each unpause with a given
    /// priority removes only one matching entry.
    /// </summary>
    static List<int> PausePriority = new List<int>();

    public void SetTimeScale(float scale)
    {
        SetTimeScale(scale, 0);
    }
    /// <summary>
    /// Example: pause with priority 2 and then with 1, and both entries stay in the list. Unpausing
    /// with 1 finds 2 still higher and returns, so the game stays paused. Unpausing with 2 leaves
    /// nothing higher, so timeScale becomes 1. An equal priority never blocks a change.
    /// </summary>
    public static void SetTimeScale(float scale, int priority = 0)
    {
        if (scale == 0)
        {
            PausePriority.Add (priority);
        }
        else
        {
            PausePriority.Remove (priority);
        }

        if (PausePriority.Any (x => x > priority))
        {
            return;
        }
        
        Time.timeScale = scale;
    }
}
