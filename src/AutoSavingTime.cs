/*
 * Persists one DateTime in PlayerPrefs under SaveKey and reads it back lazily on first access. It
 * reports whether a time is stored and whether the shared TimeManager clock has reached it.
 */
using System;
using UnityEngine;

public class AutoSavingTime {
    public string SaveKey;

    public AutoSavingTime (string saveKey) {
        Debug.Log ("Create Event " + saveKey);
        SaveKey = saveKey;
    }

    private DateTime _startTime;
    public DateTime StartTime {
        get {
            // Storage is read only while the cached value is still default; the string is written
            // by ToString and read by DateTime.Parse, both in the current culture.
            if (_startTime == default (DateTime) && PlayerPrefs.HasKey (SaveKey)) {
                _startTime = DateTime.Parse (PlayerPrefs.GetString (SaveKey));
            }
            return _startTime;
        }
        set {
            _startTime = value;
            PlayerPrefs.SetString (SaveKey, value.ToString ());
        }
    }

    public bool IsLoaded {
        get {
            return StartTime != default (DateTime);
        }
    }

    public void Delete () {
        Debug.LogError ("[TimeEvent] Timer Delete " + SaveKey);
        PlayerPrefs.DeleteKey (SaveKey);
    }

    public bool IsStarted {
        get {
            // False until TimeManager has fetched a time; after that, true once the clock equals
            // or passes StartTime.
            return TimeManager.IsInited && !(DateTime.Compare (TimeManager.CurrentDateTime, StartTime) < 0);
        }
    }
}
