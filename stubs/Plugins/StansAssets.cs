// Library stand-in: Stan's Assets (Android Native, Ultimate Mobile, Google Analytics): not signed in unless a test sets the connection state (then a player without an avatar, and saved games are files in the data folder), billing not connected and unpaid, notifications kept in a list, analytics hits logged.
using System;
using System.Collections.Generic;
using UnityEngine;

// The sign-in state and the billing products are set by the tests' code alone (internal setters), never by a host.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        static T s_instance;
        public static T Instance { get { return s_instance ?? (s_instance = new T()); } }
    }
}

namespace SA.Android.GMS.Snaps
{
    internal static class Placeholder { }
}

namespace SA.Analytics.Google
{
    public class AndroidGoogleAnalytics : SA.Common.Pattern.Singleton<AndroidGoogleAnalytics>
    {
        public void StartTracking() { Debug.Log("[Analytics] tracking started"); }
    }
}

namespace SA.Analytics.Google.Manager
{
    /// <summary>Hits go nowhere: each is written to the log.</summary>
    public static class Client
    {
        static void Hit(string kind, params object[] values) { Debug.Log("[Analytics] " + kind + ": " + string.Join(", ", values)); }

        public static void SendEventHit(string category, string action, string label, int value, bool nonInteraction) { Hit("event", category, action, label, value); }
        public static void SendPageHit(string host, string page, bool trackLevelName) { Hit("page", host, page); }
        public static void SendScreenHit(string screenName) { Hit("screen", screenName); }
        public static void SendUserTimingHit(string category, string variable, int time, string label) { Hit("timing", category, variable, time, label); }
        public static void SendTransactionHit(string id, string affiliation, string currencyCode, float revenue, float shipping, float tax) { Hit("transaction", id, affiliation, currencyCode, revenue, shipping, tax); }
        public static void SendItemHit(string transactionId, string name, string sku, float price, int quantity, string category, string currencyCode) { Hit("item", transactionId, name, sku, price, quantity, category, currencyCode); }
    }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GPGameRequestType { GIFT = 1 }

public class GooglePlayResult
{
    public bool IsSucceeded { get; private set; }
    public string Message { get; private set; }

    public GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }
}

public class GP_SnapshotMeta
{
    public string Title, Description, CoverImageUrl;
    public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
    public byte[] bytes;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot { get; private set; }
    public bool isSuccess { get { return IsSucceeded; } }

    public GP_SpanshotLoadResult(bool succeeded, string message, GP_Snapshot snapshot = null) : base(succeeded, message) { Snapshot = snapshot; }
}

public class GP_GCM_RegistrationResult : GooglePlayResult
{
    public string RegistrationDeviceId { get; private set; }

    public GP_GCM_RegistrationResult(bool succeeded, string message, string deviceId = null) : base(succeeded, message) { RegistrationDeviceId = deviceId; }
}

/// <summary>Google Play sign-in: no account on this machine, so the player stays disconnected (only a test sets State, as a player signed in on the device).</summary>
public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static GPConnectionState State { get; internal set; } = GPConnectionState.STATE_DISCONNECTED;
    public bool IsConnected { get { return State == GPConnectionState.STATE_CONNECTED; } }

    public void Connect() { Debug.Log("[GooglePlay] sign-in unavailable: not connected"); }
}

public class GooglePlayerTemplate
{
    public Texture2D icon;
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    readonly GooglePlayerTemplate _player = new GooglePlayerTemplate();

    /// <summary>The signed-in player (no avatar icon here); null while no player is signed in.</summary>
    public GooglePlayerTemplate player { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED ? _player : null; } }

    /// <summary>The device's Google accounts: none here.</summary>
    public List<string> DeviceAccounts { get; } = new List<string>();

    public void SendGiftRequest(GPGameRequestType type, int requestLifetimeDays, Texture2D icon, string description, string playload)
    {
        Debug.Log("[GooglePlay] game request not sent: not connected");
    }

    public void ShowRequestsAccepDialog() { Debug.Log("[GooglePlay] requests dialog unavailable: not connected"); }
}

/// <summary>Saved games: while signed in, snapshots are files in the data folder's GooglePlaySaves; without a signed-in player every request fails.</summary>
public class GooglePlaySavedGamesManager : SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>
{
    const string NotConnected = "Google Play not connected";

    static bool Connected { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; } }
    static string Folder { get { return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "GooglePlaySaves")).FullName; } }

    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };

    public List<GP_SnapshotMeta> AvailableGameSaves { get; private set; } = new List<GP_SnapshotMeta>();

    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete) { Debug.Log("[GooglePlay] saved games UI unavailable: not connected"); }

    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] data, long playedTime)
    {
        if (!Connected) { ActionGameSaveResult(new GP_SpanshotLoadResult(false, NotConnected)); return; }
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Folder, name), data);
        ActionGameSaveResult(new GP_SpanshotLoadResult(true, "Saved", Snapshot(name)));
    }

    public void LoadSpanshotByName(string name)
    {
        if (!Connected) ActionGameSaveLoaded(new GP_SpanshotLoadResult(false, NotConnected));
        else if (!System.IO.File.Exists(System.IO.Path.Combine(Folder, name))) ActionGameSaveLoaded(new GP_SpanshotLoadResult(false, "No saved game " + name));
        else ActionGameSaveLoaded(new GP_SpanshotLoadResult(true, "Loaded", Snapshot(name)));
    }

    public void LoadAvailableSavedGames()
    {
        if (!Connected) { ActionAvailableGameSavesLoaded(new GooglePlayResult(false, NotConnected)); return; }
        AvailableGameSaves = new List<GP_SnapshotMeta>();
        foreach (var file in System.IO.Directory.GetFiles(Folder)) AvailableGameSaves.Add(Snapshot(System.IO.Path.GetFileName(file)).meta);
        ActionAvailableGameSavesLoaded(new GooglePlayResult(true, "Loaded"));
    }

    static GP_Snapshot Snapshot(string name)
    {
        var path = System.IO.Path.Combine(Folder, name);
        var snapshot = new GP_Snapshot { bytes = System.IO.File.ReadAllBytes(path) };
        snapshot.meta.Title = name;
        snapshot.meta.LastModifiedTimestamp = new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
        return snapshot;
    }
}

/// <summary>Push registration fails (no Google services here); no message arrives, so the last message stays empty unless a test stores one.</summary>
public class GoogleCloudMessageService : SA.Common.Pattern.Singleton<GoogleCloudMessageService>
{
    public static event Action<string> ActionCouldMessageLoaded = delegate { };
    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult = delegate { };
    public static event Action<string, Dictionary<string, object>> ActionGCMPushReceived = delegate { };
    public static event Action<string, Dictionary<string, object>> ActionGCMPushLaunched = delegate { };

    public string lastMessage { get; set; }

    public void Init() { }
    public void RgisterDevice() { ActionCMDRegistrationResult(new GP_GCM_RegistrationResult(false, "Google Play services not available")); }
    public void LoadLastMessage() { ActionCouldMessageLoaded(lastMessage); }
    public void RemoveLastMessageInfo() { lastMessage = null; }
}

public class LocalNotificationTemplate
{
    public int Id;
    public string Title, Message;
    public DateTime FireDate;
}

/// <summary>Local notifications: kept in a list; ids count up from 1 across sessions (last id in PlayerPrefs).</summary>
public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    const string LastIdKey = "AndroidNotificationManager_LastId";

    public List<LocalNotificationTemplate> Scheduled { get; private set; } = new List<LocalNotificationTemplate>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        var id = PlayerPrefs.GetInt(LastIdKey, 0) + 1;
        PlayerPrefs.SetInt(LastIdKey, id);
        Scheduled.Add(new LocalNotificationTemplate { Id = id, Title = title, Message = message, FireDate = DateTime.Now.AddSeconds(seconds) });
        return id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true) { Scheduled.RemoveAll(n => n.Id == id); }
}

public static class AndroidNativeUtility
{
    public static void OpenAppRatingPage(string url) { Debug.Log("[AndroidNative] rating page: " + url); }
}

/// <summary>A native message box: written to the log.</summary>
public class AndroidMessage
{
    public string title, message;

    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[AndroidNative] " + title + ": " + message);
        return new AndroidMessage { title = title, message = message };
    }
}

public static class SA_StatusBar
{
    public static string text { get; set; }
}

public static class SA_UnityExtensions
{
    public static Sprite ToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
    public string message;
}

public class UM_InAppProduct
{
    public string id;
    public string Description, DisplayName, LocalizedPrice;
    public Texture2D Texture;
}

public class GoogleProductTemplate
{
    public string Description, Title, LocalizedPrice;
}

/// <summary>Billing client: no store here, so connecting fails and nothing is bought.</summary>
public class UM_BillingClient
{
    public event Action<UM_BillingConnectionResult> OnServiceConnected = delegate { };

    public bool IsConnected { get; private set; }

    public void Connect() { OnServiceConnected(new UM_BillingConnectionResult { isSuccess = false, message = "Billing service not available" }); }
}

public static class UM_InAppPurchaseManager
{
    public static UM_BillingClient Client { get; } = new UM_BillingClient();

    /// <summary>The products of the plugin's settings: none here unless a test adds them (to Products, which only the tests reach).</summary>
    public static IReadOnlyList<UM_InAppProduct> InAppProducts => Products;
    internal static List<UM_InAppProduct> Products { get; } = new List<UM_InAppProduct>();

    public static UM_InAppProduct GetProductById(string id) { return Products.Find(p => p.id == id); }
}
