/*
 * Keeps the id of one scheduled Android local notification in PlayerPrefs under SaveKey, so a
 * later session can cancel it: Create schedules the notification and stores its id, and Delete
 * cancels it and erases the key.
 */
using UnityEngine;
using SA.Common.Pattern;

public class AutoSavingNotification
{
	public const int DAY_LONG_SECONDS = 86400;
	public string SaveKey;
	private int _notificationId;

	public AutoSavingNotification(string saveKey)
	{
		Debug.Log("Create Event " + saveKey);
		SaveKey = saveKey;
	}

	public int NotificationId
	{
		get
		{
			// Zero stands for no id, so the saved value is read on first access and then cached.
			if (_notificationId == 0 && PlayerPrefs.HasKey(SaveKey))
			{
				_notificationId = PlayerPrefs.GetInt(SaveKey);
			}
			return _notificationId;
		}
		set
		{
			_notificationId = value;
			PlayerPrefs.SetInt(SaveKey, value);
		}
	}

	public void Create(string title, string message, int seconds)
	{		
		NotificationId = Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(title, message, seconds);
	}

	public bool IsLoaded
	{
		get { return NotificationId != 0; }
	}

	public void Delete()
	{
		Debug.LogError("[TimeEvent] Timer Delete " + SaveKey);
		if (IsLoaded)
		{
			Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(NotificationId, true);
		}
		PlayerPrefs.DeleteKey(SaveKey);
	}
}
