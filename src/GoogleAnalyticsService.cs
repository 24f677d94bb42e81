using SA.Analytics.Google;
using SA.Common.Pattern;
using UnityEngine;
using SA.Analytics.Google.Manager;

public class GoogleAnalyticsService : SingletonMonoBehaviour<GoogleAnalyticsService>
{
#if UNITY_ANDROID && !UNITY_EDITOR
	private void Start() 
	{
		Singleton<AndroidGoogleAnalytics>.Instance.StartTracking();

		if (SystemInfo.systemMemorySize < 850)
		{
			SendEvent("Low Device", SystemInfo.deviceModel + " | " + SystemInfo.deviceName, "SystemInfo.systemMemorySize < 850");
		}
	}
#endif

	public static void TrackTime(string category, string variable, int time, string label)
	{
		SA.Analytics.Google.Manager.Client.SendUserTimingHit(category, variable, time, label);
	}

	public static void SendPage(string pageName, string provider, bool trackLevelName = false)
	{
		SA.Analytics.Google.Manager.Client.SendPageHit(pageName, provider, trackLevelName);
	}

	public static void SendEvent(string category, string action)
	{
		SendEvent(category, action, 0, 0);	
	}

	public static void SendEvent(string category, string action, int value = 0, int worth = 0)
	{
		SendEvent(category, action, value.ToString(), worth);
	}

	public static void SendEvent(string category, string action, string lable = "", int worth = 0)
	{
		SA.Analytics.Google.Manager.Client.SendEventHit(category, action, lable, worth, false);
	}

	public static void SendScreen(string screenName)
	{
		SA.Analytics.Google.Manager.Client.SendScreenHit(screenName);
	}
	public static void SendTransaction(string id,
		string affiliation = "",
		string currencyCode = "",
		float revenue = 0f,
		float shipping = 0f,
		float tax = 0f)
	{
		SA.Analytics.Google.Manager.Client
			.SendTransactionHit(id, affiliation, currencyCode, revenue, shipping, tax);
	}

    public static void SendInApp(string transactionId, string name, string SKU, float price,
        int quantity = 1, string category = "", string currencyCode = "")
    {
        SA.Analytics.Google.Manager.Client
            .SendItemHit(transactionId, name, SKU, price, quantity, category, currencyCode);
    }
}
