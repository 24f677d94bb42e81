/*
 * Schedules a local notification only the first time an object is built for a given key, and keeps
 * the returned id in PlayerPrefs under that key. Any later object built with the same key finds
 * that id and schedules nothing.
 */
using SA.Common.Pattern;
using UnityEngine;

public class SavedNotification {
    private string _key;

    public SavedNotification (string key, string title, string message, int seconds) {
        _key = key;
        Debug.LogError ("[SavedNotification] Create");
        // Load reads the saved id, so scheduling happens only when no id of zero or more is stored
        // for this key.
        if (!Load ()) {
            NotificationId = AndroidNotificationManager.Instance.ScheduleLocalNotification (title, message, seconds);
        }
    }

    private int _notificationId = -1;
    private int NotificationId {
        get {
            // -1 means "no id", so the getter keeps rereading PlayerPrefs for as long as the
            // cached value is negative.
            if (_notificationId < 0) {
                _notificationId = PlayerPrefs.GetInt (_key, -1);
            }
            return _notificationId;
        }
        set {
            PlayerPrefs.SetInt (_key, _notificationId = value);
        }
    }

    public bool Load () {
        return NotificationId >= 0;
    }
}
