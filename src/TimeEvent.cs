/*
 * Tracks one timed event that starts Wait minutes after it is first created and lasts Duration
 * minutes, measured on TimeManager's clock. Initialization reloads the saved times from
 * PlayerPrefs, or creates them. If the clock is not ready yet, creation waits for
 * TimeManager.OnTimeInited. Every query returns -1 or an error text while the clock is
 * uninitialised.
 */
using UnityEngine;
using System;
using SA.Common.Pattern;

public class TimeEvent
{
	public const int DAY_LONG = 1440;

	public string SaveKey;
	public DateTime StartTime { get; private set; }

	public DateTime EndTime { get; private set; }

	public const string EndPostFix = "_END";

	public float Wait;
	public float Duration;

	/// <summary>
	/// A negative Duration, the default, means IsEnded never reports true.
	/// </summary>
	public TimeEvent(string saveKey, float wait = 0, float eventDuration = -1)
	{
		Debug.Log("Create Event " + saveKey);
		SaveKey = saveKey;

		Wait = wait;

		Duration = eventDuration;
	}

	public string EndSaveKey
	{
		get { return SaveKey + EndPostFix; }
	}

	public bool IsInited
	{
		get { return StartTime != default(DateTime); }
	}

	public void Initialization(bool notify = false)
	{
		// Unsubscribing first stops repeated calls from leaving several pending OnTimeInited
		// handlers.
		Dispose();
		if (!Load())
		{
			Create(notify);
		}
	}

	public bool Load()
	{
		if (PlayerPrefs.HasKey(SaveKey))
		{
			// Times are written with DateTime.ToString and read back with DateTime.Parse, both
			// using the current culture.
			StartTime = DateTime.Parse(PlayerPrefs.GetString(SaveKey));
			if (PlayerPrefs.HasKey(EndSaveKey))
			{
				EndTime = DateTime.Parse(PlayerPrefs.GetString(EndSaveKey));
			}
			return true;
		}

		return false;
	}

	public void Create(bool notify)
	{
		if (TimeManager.IsInited)
		{
			StartTime = TimeManager.CurrentDateTime.AddMinutes(Wait);
			// Example: with Wait 30 and Duration 60 at 12:00, StartTime is 12:30 and EndTime is
			// 13:30.
			EndTime = StartTime.AddMinutes(Duration);

			PlayerPrefs.SetString(SaveKey, StartTime.ToString());
			PlayerPrefs.SetString(EndSaveKey, EndTime.ToString());

			if (notify)
			{
				Debug.LogError("[TimeEvent] AndroidNotificationManager");
				Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification("You saw the wreck of the ship!", "It seems like it's time to look for something interesting.", SecondsToStart());
			}
		}
		else
		{
			TimeManager.OnTimeInited += DelayedTimerInitialization;
		}
	}

	private void DelayedTimerInitialization()
	{
		Debug.Log("DelayerTimerInitialization");
		TimeManager.OnTimeInited -= DelayedTimerInitialization;
		StartTime = TimeManager.CurrentDateTime.AddMinutes(Wait);
		EndTime = StartTime.AddMinutes(Duration);
		PlayerPrefs.SetString(SaveKey, StartTime.ToString());
		PlayerPrefs.SetString(EndSaveKey, EndTime.ToString());
	}

	public void Dispose()
	{
		TimeManager.OnTimeInited -= DelayedTimerInitialization;
	}

	public void Delete()
	{
		Debug.LogError("[TimeEvent] Timer Delete " + SaveKey);

		PlayerPrefs.DeleteKey(SaveKey);
		PlayerPrefs.DeleteKey(EndSaveKey);
	}

	public float SecondsFromStart()
	{
		if (TimeManager.IsInited)
		{
			return (float)(TimeManager.CurrentDateTime - StartTime).TotalSeconds;
		}

		return -1;
	}

	public int SecondsToStart()
	{
		if (TimeManager.IsInited)
		{
			return (int)(StartTime - TimeManager.CurrentDateTime).TotalSeconds;
		}

		return -1;
	}

	public int SecondsToEnd()
	{
		if (TimeManager.IsInited)
		{
			return (int)(StartTime.AddMinutes(Duration) - TimeManager.CurrentDateTime).TotalSeconds;
		}

		return -1;
	}

	public int MinutesFromStart()
	{
		if (TimeManager.IsInited)
		{
			return (int)((TimeManager.CurrentDateTime - StartTime).TotalMinutes);
		}

		return -1;
	}


	public string SecondsToEndString()
	{
		if (TimeManager.IsInited)
		{
			var timeLeft = StartTime.AddMinutes(Duration) - TimeManager.CurrentDateTime;
			// Numbers are not zero-padded, so 2 hours and 5 seconds left reads 2:0:5.
			return String.Format("{0}:{1}:{2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
		}

		return "Error.";
	}

	public bool IsStarted()
	{
		Debug.Log(String.Format("|{0} IsStarted: {3} Wait: {1}; Mins:{2} |",
			SaveKey, Wait, MinutesFromStart(),
			TimeManager.IsInited && DateTime.Compare(TimeManager.CurrentDateTime, StartTime) >= 0));

		return TimeManager.IsInited && DateTime.Compare(TimeManager.CurrentDateTime, StartTime) >= 0;
	}

	public bool IsEnded()
	{
		Debug.Log(String.Format("|{0} IsEnded: {3} Duration: {1}; Mins:{2} |",
			SaveKey, Duration, MinutesFromStart(),
			(TimeManager.IsInited && (Duration > 0) && (MinutesFromStart() > Duration))));

		// Example: with Duration 60, the event ends once MinutesFromStart reaches 61, because
		// whole minutes are truncated and compared with >.
		return TimeManager.IsInited && (Duration > 0) && (MinutesFromStart() > Duration);
	}

	public bool IsActive()
	{
		// Before StartTime is set (the clock was not ready at creation) the event is not active.
		return IsInited && IsStarted() && !IsEnded();
	}
}
