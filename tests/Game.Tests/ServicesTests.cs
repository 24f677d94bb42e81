/*
 * Exercises the game's push, ads, crash reporting, remote config, notification, Play Games,
 * billing, clock, shop and sale code inside a simulated engine. Tests build components or load
 * host scenes, drive them with Engine frames, direct calls to SDK listener callbacks and static
 * state, then assert on the results and on log lines that the constructor captures into _log.
 * Network tests use Server or LoopbackSite. Server is a loopback HTTP listener whose Date header
 * sets the game clock through StartClock, and Serve registers each Server so Dispose closes it.
 * Set writes private serialized fields by reflection, Restart models a fresh launch, and LoadGame
 * waits for the clock. Several tests put static hooks and settings back in finally blocks so the
 * next test starts from their defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using AppodealAds.Unity.Api;
using GALMEZA.Plugins.Advertise.Appodeal;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Plugins.Splunk;
using GALMEZA.Services.DailyBonus;
using GALMEZA.Services.Push.Additional;
using GALMEZA.StoreSale;
using GALMEZA.StoreSale.UI;
using GameUI.DailyBonus;
using GameUI.RateUs;
using GALMEZA.Services.Push;
using GALMEZA.Services.Push.Behaviors;
using GALMEZA.Services.Push.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Debug = UnityEngine.Debug;

namespace Game.Tests
{
    /// <summary>Section J: push, ads listeners, crash reporting, analytics, remote config, notifications, Play Games and billing UI.</summary>
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Every log message raised while the test runs, in arrival order; assertions query it with
        /// LINQ, for example that a line appears exactly once.
        /// </summary>
        readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        /// <summary>
        /// xUnit builds a fresh instance for each test, so each test captures its own logs from
        /// construction on; Dispose removes the handler so a finished test's queue stops growing.
        /// </summary>
        public ServicesTests() { Application.logMessageReceived += OnLog; }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // Servers are closed before the base teardown; closing a listener also ends its
            // background accept loop.
            foreach (var server in _servers) server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Only the message text is kept; the stack trace and log type are dropped.
        /// </summary>
        void OnLog(string condition, string stackTrace, LogType type) { _log.Enqueue(condition); }

        [Fact]
        public void RemotePushIsParsedAndDrainedByThePoll()
        {
            // Each raised event delivers one batch, so keeping whole batches lets the test count
            // events as well as messages.
            var batches = new List<List<RemoteData>>();
            OnMessageRecievedDelegate onPush = batches.Add;
            PushController.OnRemoteMessageRecievedEvent += onPush;
            try
            {
                // The message is comma-separated key=value pairs: the title and body keys become
                // Title and Message, and of the remaining keys only day ends up in recievedData,
                // as asserted below.
                GoogleCloudMessageService.Instance.lastMessage = "gcm.notification.title=Gift, gcm.notification.body=Gold for you, day=1, from=5";
                new GameObject("Push").AddComponent<PushController>();
                // One frame gives the new controller its first poll, which parses lastMessage and
                // raises one event.
                Engine.Frame();

                var push = Assert.Single(Assert.Single(batches));
                Assert.Equal("Gift", push.Title);
                Assert.Equal("Gold for you", push.Message);
                Assert.Equal(new Dictionary<string, string> { { "day", "1" } }, push.recievedData);
                // Clearing lastMessage is what keeps the next poll from delivering the same push
                // again.
                Assert.Null(GoogleCloudMessageService.Instance.lastMessage);

                Engine.RunFor(6f);   // the next poll finds nothing left
                Assert.Single(batches);

                // A Firebase message reaches the callback as a batch of one.
                var firebase = new FirebaseRemoteBehavior(onPush);
                // The handler is called directly with a null sender and only a notification title;
                // that title arrives as Title in a second batch.
                firebase.OnMessageRecieved(null, new Firebase.Messaging.MessageReceivedEventArgs(new Firebase.Messaging.FirebaseMessage { Notification = new Firebase.Messaging.FirebaseNotification { Title = "Sale" } }));
                firebase.Dispose();
                Assert.Equal("Sale", Assert.Single(batches[1]).Title);
            }
            finally { PushController.OnRemoteMessageRecievedEvent -= onPush; }
        }

        [Fact]
        public void LocalPushTimesMoveOutOfQuietHours()
        {
            // A local helper because SetSilent adjusts its argument by ref; it returns the
            // adjusted copy.
            DateTime Silent(DateTime t) { PushUtility.SetSilent(ref t); return t; }
            var today = DateTime.Today;
            // Worked cases: 23:30 local moves to 10:00 the next day, 07:00 moves to 10:00 the same
            // day, and 15:00 stays where it is; every result comes back in UTC, so the expected
            // values go through ToUniversalTime.
            Assert.Equal(today.AddDays(1).AddHours(10).ToUniversalTime(), Silent(today.AddHours(23.5)));
            Assert.Equal(today.AddHours(10).ToUniversalTime(), Silent(today.AddHours(7)));
            Assert.Equal(today.AddDays(1).AddHours(15).ToUniversalTime(), Silent(today.AddDays(1).AddHours(15)));
        }

        [Fact]
        public void RewardedVideoPaysQueuedRewardOnce()
        {
            var listener = new RewardedAdListener();
            // Init(true) turns ads on for this listener so the SDK callbacks below reach it.
            listener.Init(true);
            int paid = 0, shown = 0;
            Action onShow = () => shown++;
            AdListener.OnAdShow += onShow;
            try
            {
                // The reward callback is consumed by the first finished video, so two finishes pay
                // once while OnAdShow counts both.
                RewardedAdListener.OnRewardSuccess += () => paid++;
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(10, "gold");
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(10, "gold");
                Assert.Equal(1, paid);
                Assert.Equal(2, shown);

                // A freshly queued reward is dropped by a failed load, which HaveRewardCallback
                // reports before and after it.
                RewardedAdListener.OnRewardSuccess += () => paid++;
                Assert.True(RewardedAdListener.HaveRewardCallback());
                Appodeal.RewardedVideoListener.onRewardedVideoFailedToLoad();
                Assert.False(RewardedAdListener.HaveRewardCallback());
            }
            finally { AdListener.OnAdShow -= onShow; }
        }

        [Fact]
        public void AdListenersShowOnceWhenAQueuedAdLoads()
        {
            // The three ad kinds share the AdListener base; load[i] fires the SDK loaded callback
            // that matches listeners[i].
            AdListener[] listeners = { new InterstitialAdListener(), new RewardedAdListener(), new NonSkippableVideoAdListener() };
            foreach (var l in listeners) l.Init(true);
            Action[] load =
            {
                () => Appodeal.InterstitialListener.onInterstitialLoaded(false),
                () => Appodeal.RewardedVideoListener.onRewardedVideoLoaded(),
                () => Appodeal.NonSkippableVideoListener.onNonSkippableVideoLoaded(),
            };
            int shown = 0;
            Action onShow = () => shown++;
            AdListener.OnAdShow += onShow;
            try
            {
                for (int i = 0; i < listeners.Length; i++)
                {
                    // With two shows queued, two loads produce a single show and empty the queue,
                    // so the running total grows by one per listener: 1, 2, then 3.
                    listeners[i].CountAdsToShow = 2;
                    load[i]();
                    load[i]();
                    Assert.Equal(i + 1, shown);
                    Assert.Equal(0, listeners[i].CountAdsToShow);
                }
                // One show is queued again on the interstitial listener before its ads are
                // switched off.
                listeners[0].CountAdsToShow = 1;
                listeners[0].Init(false);   // ads turned off drop the queued show
                load[0]();
                Assert.Equal(3, shown);
            }
            finally { AdListener.OnAdShow -= onShow; }
        }

        [Fact]
        public void CrashReportingStartsOneSessionOffAndroid()
        {
            // Outside Android the controller starts its session as soon as it is added, through
            // the dummy behaviour that logs the start.
            var splunk = new GameObject("Splunk").AddComponent<SplunkController>();
            Assert.True(splunk.IsSessionStarted);
            Debug.LogError("reported to the dummy behaviour");
            splunk.LogException("message", "cause");
            // Despite an error log and an explicit exception report, the session start line
            // appears exactly once.
            Assert.Single(_log, l => l == "Dummy start session.");
        }

        [Fact]
        public void RemoteConfigUsesTheCachedFileWhenFetchBringsNothing()
        {
            // The file a former successful fetch left on the device (FirebaseRemoteConfig.SaveToFile).
            var cached = new[] { new Pair("production_ip", "http://127.0.0.1:8090"), new Pair("statistics_ip", "http://127.0.0.1:8091") };
            // The cache is written under DataPath before the component exists, so it is on disk
            // when the component starts.
            GALMEZA.Patterns.Base.XmlSerial.WriteXml(DataPath + FirebaseRemoteConfig.SAVE_PATH, new PairArray(cached));

            var config = new GameObject("RemoteConfig").AddComponent<FirebaseRemoteConfig>();
            Engine.Frame();
            // The fetch ends in failure, which applies the cached values again.
            var wait = Stopwatch.StartNew();
            while (_log.Count(l => l.StartsWith("[Remote Config] Keys")) < 2 && wait.ElapsedMilliseconds < 5000) Engine.Frame();

            Assert.Contains("[Remote Config] Fetch failed for unknown reason", _log);
            Assert.Equal("http://127.0.0.1:8090", FirebaseRemoteConfig.GetString("production_ip"));
            // The cached value is readable through the Firebase API as well as the game's wrapper,
            // so the cache is applied at the SDK layer too.
            Assert.Equal("http://127.0.0.1:8091", Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("statistics_ip").StringValue);
            Assert.Equal(2, config.SettedPairs.Length);
        }

        [Fact]
        public void NotificationIdsSurviveASessionAndScheduleOnce()
        {
            // The live collection of scheduled notifications; the reference taken here is the one
            // read after the reset below.
            var scheduled = AndroidNotificationManager.Instance.Scheduled;
            var auto = new AutoSavingNotification("AUTO_SAVE_PUSH");
            // Create schedules the notification and stores its id under the key, which a later
            // instance with the same key loads.
            auto.Create("Island saved", "Your island is saved", 60);
            new SavedNotification("GIFT_PUSH", "Come back gift", "Come back", 3600);
            Engine.Reset();   // the next launch, same device

            // A new instance with the same key finds the stored id, and that id matches a
            // notification still scheduled with the saved title.
            var later = new AutoSavingNotification("AUTO_SAVE_PUSH");
            Assert.True(later.IsLoaded);
            Assert.Contains(scheduled, n => n.Id == later.NotificationId && n.Title == "Island saved");
            // Delete cancels the scheduled notification and forgets the stored id, so a further
            // instance no longer loads.
            later.Delete();
            Assert.DoesNotContain(scheduled, n => n.Title == "Island saved");
            Assert.False(new AutoSavingNotification("AUTO_SAVE_PUSH").IsLoaded);

            // Constructing the saved notification again with the same key adds no second schedule:
            // one entry with that title remains.
            new SavedNotification("GIFT_PUSH", "Come back gift", "Come back", 3600);
            Assert.Single(scheduled, n => n.Title == "Come back gift");
        }

        [Fact]
        public void AvatarPanelHiddenWithNoAvatarSignedInOrOut()
        {
            // Sprite and panel are filled in before the first frame so the test can watch the
            // indicator clear them.
            var indicator = new GameObject("GP").AddComponent<GPConnectionIndicator>();
            indicator.icon = new GameObject("Icon").AddComponent<Image>();
            indicator.icon.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            indicator.iconPanel = new GameObject("IconPanel");
            Engine.Frame();
            Assert.Null(indicator.icon.sprite);
            Assert.False(indicator.iconPanel.activeSelf);
            GooglePlayConnection.State = GPConnectionState.STATE_CONNECTED;   // signed in: a player, here with no avatar
            // The connection state is static, so it is restored even if the frame throws, leaving
            // later tests disconnected.
            try { Engine.Frame(); }
            finally { GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED; }
            Assert.False(indicator.iconPanel.activeSelf);
            // A signed-in player with no avatar must still leave the panel hidden without logging
            // a null reference error.
            Assert.DoesNotContain(_log, l => l.Contains("NullReferenceException"));
        }

        /// <summary>The host's GoogleFriends scene, loaded as the admin panel loads it: its buttons ask Play Games, and Exit unloads it.</summary>
        [Fact]
        public void PlayGamesPanelExitUnloadsItsScene()
        {
            Host.GameScenes.Load();
            SceneManager.LoadSceneAsync(PlayServicesUIController.SCENE_NAME, LoadSceneMode.Additive);
            // Two frames let the additive load finish and the controller start before
            // FindObjectOfType looks for it.
            Engine.Frame(2);
            var panel = UnityEngine.Object.FindObjectOfType<PlayServicesUIController>().transform;
            // Both buttons run with no Play Games connection, so each logs its not-connected line
            // instead of opening a dialog.
            panel.Find("SendGift").GetComponent<Button>().onClick.Invoke();
            panel.Find("Inbox").GetComponent<Button>().onClick.Invoke();
            Assert.Contains("[GooglePlay] game request not sent: not connected", _log);
            Assert.Contains("[GooglePlay] requests dialog unavailable: not connected", _log);
            panel.Find("Exit").GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
            Assert.False(SceneManager.GetSceneByName(PlayServicesUIController.SCENE_NAME).isLoaded);
            // Unity's overloaded == reports a destroyed object as null, so this holds once the
            // panel's scene is unloaded.
            Assert.True(panel == null);
        }

        [Fact]
        public void BillingSlotAsksBeforeBuying()
        {
            var slot = new GameObject("Product").AddComponent<BillingUISlot>();
            slot.Description = new GameObject("Description").AddComponent<Text>();
            slot._confirmButtons = new GameObject("Confirm");
            slot._confirmButtons.SetActive(false);
            object bought = null;
            // The callback receives the product key; bought stays null until a purchase goes
            // through.
            slot.SetCallback("NO_ADS", sku => bought = sku);

            // Asking swaps the description for the confirm buttons; answering no swaps them back
            // and buys nothing.
            slot.AskConfirm();
            Assert.True(slot._confirmButtons.activeSelf);
            Assert.False(slot.Description.gameObject.activeSelf);
            slot.Unswer(false);
            Assert.Null(bought);
            Assert.True(slot.Description.gameObject.activeSelf);

            slot.AskConfirm();
            // Answering yes buys the product and hides the confirm buttons.
            slot.Unswer(true);
            Assert.Equal("NO_ADS", bought);
            Assert.False(slot._confirmButtons.activeSelf);

            bought = null;
            // With DoAsk off, AskConfirm buys straight away with no confirm step.
            slot.DoAsk = false;
            slot.AskConfirm();
            Assert.Equal("NO_ADS", bought);
        }

        // ---- a web server on loopback, the game clock, private serialized fields ----

        /// <summary>Answers each path from Files (404 otherwise), with its own Date header.</summary>
        sealed class Server : IDisposable
        {
            readonly HttpListener _http = new HttpListener();
            public readonly string Url;
            /// <summary>
            /// Response bodies keyed by path without its leading slash; the site root is the empty
            /// key.
            /// </summary>
            public readonly ConcurrentDictionary<string, string> Files = new ConcurrentDictionary<string, string>();
            /// <summary>
            /// Every requested path in arrival order, so tests can count how often a file was
            /// downloaded.
            /// </summary>
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
            /// <summary>
            /// The fixed UTC instant sent in every Date header; clock tests compare game time
            /// against it.
            /// </summary>
            public readonly DateTime Date = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            /// <summary>
            /// Read by the listener thread on each request, so setting it from the test slows every
            /// later answer.
            /// </summary>
            public int Delay;   // ms before each answer

            public Server()
            {
                // Binding a TCP listener to port 0 lets the OS pick a free loopback port; it is
                // stopped at once so HttpListener can take that port.
                var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
                free.Stop();
                _http.Prefixes.Add(Url);
                _http.Start();
                // Requests are answered one at a time on a background thread, so a Delay stalls
                // every queued request and the thread cannot keep the process alive. When Dispose
                // closes the listener, GetContext throws and the empty catch ends the loop.
                new Thread(() => { try { while (true) Answer(_http.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
            }

            void Answer(HttpListenerContext c)
            {
                // Dropping the leading slash makes paths match Files keys; a request for the root
                // becomes the empty string.
                var path = c.Request.Url.AbsolutePath.TrimStart('/');
                Requests.Enqueue(path);
                Thread.Sleep(Delay);
                // The "r" format is the RFC 1123 form HTTP uses for Date; it is set before the
                // body, since headers cannot change once the output stream is written.
                c.Response.Headers["Date"] = Date.ToString("r");
                if (Files.TryGetValue(path, out var body)) c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                else c.Response.StatusCode = 404;
                c.Response.Close();
            }

            public void Dispose() { _http.Close(); }
        }

        /// <summary>
        /// Every server a test starts, so Dispose can close them all.
        /// </summary>
        readonly List<Server> _servers = new List<Server>();

        Server Serve() { var s = new Server(); _servers.Add(s); return s; }

        Server StartClock()
        {
            var server = Serve();
            // The time server URL points at the site root, so a file is served there to answer
            // with a Date header.
            server.Files[""] = "home page";
            TimeManager.TimeServerUrl = server.Url;
            new GameObject("Time").AddComponent<TimeManager>();
            // Frames run until the clock has its date or five real seconds pass, then one more
            // frame follows.
            for (var wait = Stopwatch.StartNew(); !TimeManager.IsInited && wait.ElapsedMilliseconds < 5000;) Engine.Frame();
            Engine.Frame();
            return server;
        }

        /// <summary>
        /// Writes a field by name, public or not, walking up base types until one declares it,
        /// since GetField does not return private fields of base classes. Returning the target lets
        /// calls be chained, as for the sale buttons and ErrorDialog.
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            var t = target.GetType();
            while (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) t = t.BaseType;
            t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        /// <summary>
        /// Quit then Reset models closing the app and launching it again on the same device, so
        /// stored values such as PlayerPrefs carry over.
        /// </summary>
        static void Restart() { Engine.Quit(); Engine.Reset(); }

        static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        /// <summary>The host's GameScene, run until its clock is known (each launch asks the clock again).</summary>
        static void LoadGame()
        {
            // Cleared first so the wait below sees this launch's date, not a true left from an
            // earlier launch.
            TimeManager.IsInited = false;
            Host.GameScenes.Load();
            for (var wait = Stopwatch.StartNew(); !TimeManager.IsInited && wait.ElapsedMilliseconds < 5000;) Engine.Frame();
            Engine.Frame(2);
        }

        [Fact]
        public void GameClockTakesTheServerDateAndKeepsTimeWithoutIt()
        {
            var server = StartClock();
            // The server sends UTC; the game clock and the first launch time are compared in local
            // time.
            var date = server.Date.ToLocalTime();
            Assert.True(TimeManager.IsInited);
            // Within one second of the server date, since the answer arrives a frame or two after
            // the request.
            Assert.InRange((TimeManager.CurrentDateTime - date).TotalSeconds, 0, 1);
            Assert.Equal(date, TimeManager.GetFirstLaunchTime());
            // Sixty seconds of game time move the clock sixty seconds, so time keeps running
            // between server answers.
            Engine.RunFor(60);
            Assert.InRange((TimeManager.CurrentDateTime - date).TotalSeconds, 60, 61);

            // A resume asks again, and a slow answer holds no frame up.
            var asked = false;
            Action onTime = () => asked = true;
            TimeManager.OnTimeInited += onTime;
            // A one-second delay on the listener thread; if the request blocked the main loop, the
            // two frames below would take longer than the 500 ms allowed.
            server.Delay = 1000;
            // Pausing and resuming sends a new request; OnTimeInited fires when its answer
            // arrives.
            Engine.Pause(true);
            Engine.Pause(false);
            var frames = Stopwatch.StartNew();
            Engine.Frame(2);
            Assert.InRange(frames.ElapsedMilliseconds, 0, 500);
            while (!asked && frames.ElapsedMilliseconds < 5000) Engine.Frame();
            TimeManager.OnTimeInited -= onTime;
            Assert.True(asked);

            // The next launch, offline: the clock goes on from the saved time; the first launch stays.
            Restart();
            // Disposed after the restart, so the new launch finds no server and has to run
            // offline.
            server.Dispose();
            TimeManager.IsInited = false;
            // The static clock fields are put back to their start values, as a new process would
            // have them.
            TimeManager.setTime = 0f;
            Add<TimeManager>("Time");
            Engine.Frame(3);
            // With no answer the clock is not inited, yet the current date stays within a second
            // of the server date and the first launch is unchanged.
            Assert.False(TimeManager.IsInited);
            Assert.InRange((TimeManager.CurrentDateTime - date).TotalSeconds, 0, 1);
            Assert.Equal(date, TimeManager.GetFirstLaunchTime());
        }

        /// <summary>The host's shop opened: the first-launch sale banner counts down from the first launch on the clock, and ends.</summary>
        [Fact]
        public void FirstLaunchSaleCountsDownOnTheClockAndEnds()
        {
            // The loopback site serves the clock for this test and is closed when the method ends.
            using var clock = new LoopbackSite();
            // Loads the game, opens the player canvas and the shop inside it, and returns the
            // first-launch sale's timer text.
            Text OpenShop()
            {
                LoadGame();
                var shop = Game.UI.GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<GameUI.Shop.GameShopUIController>();
                Engine.Frame(2);
                return shop.transform.Find("Content/Sale/FirstLaunchSale/Timer").GetComponent<Text>();
            }
            // A fresh first launch starts a 24-hour countdown, read a few seconds in as 23:59:5x.
            Assert.StartsWith("23:59:5", OpenShop().text);

            // Moving the stored first launch back to 24 hours less 2 seconds leaves about 2
            // seconds on the sale: the banner still shows after the restart, and 3 seconds later
            // it has ended.
            PlayerPrefs.SetString(TimeManager.FIRST_LAUNCH_KEY, TimeManager.CurrentDateTime.AddHours(-24).AddSeconds(2).ToString());
            Restart();
            // The timer's parent is the banner object whose visibility is asserted.
            var ending = OpenShop().transform.parent.gameObject;
            Assert.True(ending.activeSelf);
            Engine.RunFor(3);
            Assert.False(ending.activeSelf);
        }

        [Fact]
        public void RewardedAdPaysOnceEvenWithAdsBoughtOffAndNoAdsHidesAds()
        {
            try
            {
                // Buying NO_ADS while the remove-ads button exists hides it on the next frame.
                ShopManager.Activate(new ShopBalance { ShopKey = "NO_ADS" });
                var noAds = Add<NoAdsUIDisabler>("NoAdsButton");
                Engine.Frame();
                Assert.False(noAds.gameObject.activeSelf);

                Restart();
                Add<AdvertiseManager>("Ads");
                Assert.True(AdvertiseManager.IsAdsDisabled);
                // With ads bought off, rewarded video is the only ad type left initialized.
                Assert.Equal((int)AppodealAdType.RewardedVideo, Appodeal.InitializedAdTypes);
                // The caller offers rewarded video only and pays soft currency; calling twice
                // before a single finished video still pays one reward of 100 SOFT.
                var caller = Set(Set(Add<AdvertiseCaller>("Watch"), "_avalible", new[] { AdvertiseTypes.REWARDED_VIDEO }), "_reward", RewardTypes.Soft);
                caller.Call();
                caller.Call();
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(1, "reward");
                Assert.Equal(100, Wallet.GetCurrency("SOFT"));
            }
            finally { AdvertiseManager.IsAdsDisabled = false; }
        }

        [Fact]
        public void PushesMoveTheDailyBonusAndAClaimGrantsItsDayOnce()
        {
            using var clock = new LoopbackSite();
            LoadGame();   // GameScene's push listener shows the bonus once the clock is known
            Assert.True(Loaded(Scenes.DAILY_BONUS));   // never taken: day 1 is due

            var bonus = UnityEngine.Object.FindObjectOfType<DailyBonusUIController>().transform;
            GameObject take = bonus.Find("Take").gameObject, close = bonus.Find("Close").gameObject;
            Assert.True(take.activeSelf);
            take.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(10, Wallet.GetCurrency("SOFT"));   // DAILY_BONUS_1_TIME_CRYSTAL
            Assert.Equal(1, DailyBonusData.WeekDay);
            // Day 1 shows its received mark and day 2 does not, so exactly one day was granted.
            Assert.Equal(new[] { true, false }, new[] { bonus.Find("Day1/Recieved").gameObject.activeSelf, bonus.Find("Day2/Recieved").gameObject.activeSelf });
            Assert.False(take.activeSelf);
            Assert.True(close.activeSelf);
            close.GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
            Assert.False(Loaded(Scenes.DAILY_BONUS));

            GoogleCloudMessageService.Instance.lastMessage = "gcm.notification.body=Hi, you, clr=1, clr=1";   // a comma in the text, a key twice
            // Five seconds of game time let the push poll read the message; the push makes the
            // bonus available again and reopens its scene.
            Engine.RunFor(5);
            Assert.True(DailyBonusData.IsAvailable);
            Assert.True(Loaded(Scenes.DAILY_BONUS));
            // A push carrying day=1 moves the week day on to 2.
            GoogleCloudMessageService.Instance.lastMessage = "day=1";
            Engine.RunFor(5);
            Assert.Equal(2, DailyBonusData.WeekDay);
        }

        [Fact]
        public void RateUsShowsAfterItsDelayAndKeepsEachAnswer()
        {
            using var clock = new LoopbackSite();
            LoadGame();
            var rateUs = Game.UI.GameUIManager.Instance.GetController<SettingsUIController>().transform.Find("RateUs").GetComponent<Button>();   // the settings' button
            bool ShowAfter(float seconds) { TimeManager.setTime -= seconds; rateUs.onClick.Invoke(); Engine.Frame(); return Loaded(Scenes.RATE_US); }   // the clock moves on
            void Answer(string button) => UnityEngine.Object.FindObjectOfType<RateUsUIController>().transform.Find(button).GetComponent<Button>().onClick.Invoke();

            // The first press shows nothing; 370 seconds later the window opens, so its delay is
            // shorter than that.
            Assert.False(ShowAfter(0));
            Assert.True(ShowAfter(370));
            // Later closes the window for now and stores its state, and another 370 seconds bring
            // it back.
            Answer("Later");
            Assert.False(ShowAfter(0));
            Assert.Equal((int)RateUsState.Later, PlayerPrefs.GetInt("RateUsWindowState"));
            Assert.True(ShowAfter(370));
            // Yes opens the store rating page for this app and stores its state; the window then
            // stays closed even after another 370 seconds.
            Answer("Yes");
            Assert.Contains("[AndroidNative] rating page: https://play.google.com/store/apps/details?id=" + Application.identifier, _log);
            Assert.False(ShowAfter(370));
            Assert.Equal((int)RateUsState.Yes, PlayerPrefs.GetInt("RateUsWindowState"));
        }

        [Fact]
        public void CloudSavesASlotAndThePlayersName()
        {
            GooglePlayConnection.State = GPConnectionState.STATE_CONNECTED;   // a player signed in on the device
            try
            {
                var cloud = Add<CloudServicesManager>("Cloud");
                Add<SaveController>("Save");
                GP_SpanshotLoadResult failed = null;
                cloud.LoadData("SaveSlot99", r => failed = r);   // nothing saved yet: the caller hears so, and the next load waits anew
                Assert.False(failed.isSuccess);
                SaveController.WriteKey("DayCycle", 0.25f, 99);
                // The slot file SaveAll writes to disk is the exact payload the following cloud
                // load returns.
                SaveController.Instance.SaveAll(99);
                byte[] slot = null;
                cloud.LoadData("SaveSlot99", r => slot = r.Snapshot.bytes);
                Assert.Equal(File.ReadAllBytes(SaveController.LoadPath + "SaveSlot99"), slot);
                Add<AdminPanelUIContoller>("Admin").CloudLoadData();   // a load with no callback
                var listed = 0;
                cloud.LoadAvalibleData(r => listed++);
                cloud.LoadAvalibleData(r => listed++);
                Assert.Equal(2, listed);   // each caller hears its own listing once

                var name = Add<PlayerNameManager>("Name");
                name.InputField = name.gameObject.AddComponent<InputField>();
                name.InputField.text = "Robinson";
                // Check submits the typed name; after the restart a new manager fills its empty
                // input field with it within one frame.
                name.Check(name.InputField);
                Restart();
                Add<CloudServicesManager>("Cloud");
                name = Add<PlayerNameManager>("Name");
                name.InputField = name.gameObject.AddComponent<InputField>();
                Engine.Frame();
                Assert.Equal("Robinson", name.InputField.text);
            }
            finally { GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED; }
        }

        [Fact]
        public void BalanceDownloadsANewVersionOnceAndRetriesAFailedOne()
        {
            var server = Serve();
            // The layout the loader asks for under ServerUrl; SaleConfig is served from the start,
            // and BalanceConfig is rewritten for each run.
            const string dir = "Android/com.example.game/Balance/4/";
            server.Files[dir + "SaleConfig.txt"] = "{\"Configs\":[]}";
            BalanceLoader.ServerUrl = server.Url.TrimEnd('/');
            bool? connected = null;
            Action<bool> done = c => connected = c;
            BalanceLoader.OnBalanceLoaded += done;
            // Each run models a launch: it publishes a BalanceConfig naming a version and one
            // file, starts the loader with its update panel, waits up to five seconds for
            // OnBalanceLoaded, and expects a connected result with the panel hidden.
            void Run(int version, string file)
            {
                server.Files[dir + "BalanceConfig.txt"] = "{\"version\":" + version + ",\"BalanceFiles\":[\"" + file + "\"]}";
                Restart();
                var panel = Add<UpdateDataUIController>("UpdateData");
                Set(Add<BalanceLoader>("Balance"), "_uiController", panel);
                connected = null;
                for (var wait = Stopwatch.StartNew(); connected == null && wait.ElapsedMilliseconds < 5000;) Engine.Frame();
                Assert.True(connected);
                Assert.False(panel.gameObject.activeSelf);
            }
            try
            {
                // Two launches at version 2 download SaleConfig once; version 3 names a file the
                // server answers with 404, so the stored version stays at 2.
                Run(2, "SaleConfig.txt");
                Run(2, "SaleConfig.txt");
                Assert.Single(server.Requests, r => r.EndsWith("SaleConfig.txt"));
                Assert.Equal("{\"Configs\":[]}", File.ReadAllText(Path.Combine(DataPath, "SaleConfig.txt")));
                Run(3, "Missing.txt");
                Assert.Equal(2, PlayerPrefs.GetInt(BalanceLoader.DOWNLOADED_CONFIG_VERSION_KEY));
            }
            finally { BalanceLoader.OnBalanceLoaded -= done; BalanceLoader.ServerUrl = TimeManager.TimeServerUrl.TrimEnd('/'); }
        }

        [Fact]
        public void RemoteConfigActivatesFetchedValuesAndCachesThem()
        {
            var server = Serve();
            server.Files["config"] = "{\"sale_sku\":\"gold_pack\"}";
            // The fetch target is the served JSON, one key mapped to one value.
            Firebase.RemoteConfig.FirebaseRemoteConfig.ServerUrl = server.Url + "config";
            try
            {
                var loadedOn = 0;
                // Captures the id of whichever thread logs the ready line; zero means it has not
                // been logged yet, which the wait loop relies on.
                Application.LogCallback onLoaded = (c, t, type) => { if (c == "[Remote Config] Remote data loaded and ready.") loadedOn = Environment.CurrentManagedThreadId; };
                Application.logMessageReceived += onLoaded;
                var config = Add<FirebaseRemoteConfig>("RemoteConfig");
                for (var wait = Stopwatch.StartNew(); loadedOn == 0 && wait.ElapsedMilliseconds < 5000;) Engine.Frame();
                Application.logMessageReceived -= onLoaded;
                Assert.Equal(Environment.CurrentManagedThreadId, loadedOn);   // on the main thread, where the engine may be called
                Assert.Equal("gold_pack", FirebaseRemoteConfig.GetString("sale_sku"));
                Assert.Contains(config.SettedPairs, p => p.key == "sale_sku" && p.value == "gold_pack");
                // The fetched values are also saved to the cache file that a failed fetch falls
                // back on.
                var cached = GALMEZA.Patterns.Base.XmlSerial.ReadXml<PairArray>(DataPath + FirebaseRemoteConfig.SAVE_PATH);
                Assert.Contains(cached.pairs, p => p.key == "sale_sku" && p.value == "gold_pack");
            }
            finally { Firebase.RemoteConfig.FirebaseRemoteConfig.ServerUrl = null; }
        }

        [Fact]
        public void ShopGrantsEachTagShowsNotEnoughDialogsAndUnpaidBillingGrantsNothing()
        {
            Add<ShopManager>("Shop");
            Add<AdvertiseManager>("Ads");
            var level = Add<PlayerLevelManager>("Level");
            Engine.Frame();   // Start connects billing: the stand-in is not connected and sells nothing
            // With billing not connected, Start grants no currency: gold, soft and slot sum to
            // zero.
            Assert.Equal(0, Wallet.GetCurrency("GOLD") + Wallet.GetCurrency("SOFT") + Wallet.GetCurrency("SLOT"));

            void Buy(string key, int id = 0, int count = 0) => ShopManager.Activate(new ShopBalance { ShopKey = key, ItemId = id, ItemCount = count });
            try
            {
                // Each tag grants its own kind: 500 gold, 50 soft from TIME_CRYSTAL, and
                // INVENTORY_SLOT yields 1 slot despite count 5; ADD_ITEM puts 3 of the item into
                // the inventory. The two ADS_CRYSTAL purchases grant nothing yet, as soft is still
                // 50 below.
                Buy("PACK_BUY_GOLD_500", count: 500);
                Buy("TIME_CRYSTAL", count: 50);
                Buy("INVENTORY_SLOT", count: 5);
                Buy("ADD_ITEM", 14000002, 3);
                Buy("ADS_CRYSTAL", count: 300);
                Buy("ADS_CRYSTAL", count: 300);
                Assert.Equal(new[] { 500, 50, 1 }, new[] { Wallet.GetCurrency("GOLD"), Wallet.GetCurrency("SOFT"), Wallet.GetCurrency("SLOT") });
                Assert.Equal(3, DataBaseManager.GameDataBase.GetRecord<Game.DataBase.InventoryRecord>(r => r.Id == 14000002).Count);
                Assert.Contains(_log, l => l.StartsWith("[Analytics] transaction: PACK_BUY_GOLD_500"));
                Appodeal.RewardedVideoListener.onRewardedVideoLoaded();   // the ad asked for shows when it loads
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(1, "reward");
                // 650 is the 50 from TIME_CRYSTAL plus 300 for each ADS_CRYSTAL request, paid once
                // the one video finishes.
                Assert.Equal(650, Wallet.GetCurrency("SOFT"));
                // PREM_ACC doubles the experience rate and turns ads off, which the finally block
                // undoes.
                Buy("PREM_ACC");
                Assert.Equal(2f, level.ExperienceRate);
                Assert.True(AdvertiseManager.IsAdsDisabled);
            }
            finally { AdvertiseManager.IsAdsDisabled = false; }

            // A UI manager and a dialog with its private title, message, panel and button fields
            // wired by reflection are set up before the error methods fill it.
            Add<Game.UI.GameUIManager>("GameUI");
            var title = Add<Text>("Title");
            var dialog = Set(Set(Set(Add<ErrorDialog>("ErrorDialog"), "_titleText", title), "_messageText", Add<Text>("Message")), "panel", new GameObject("Panel"));
            foreach (var button in new[] { "ActionButton", "CloseButton" }) Set(dialog, button, Add<Button>(button).gameObject);
            ShopManager.SetSoftError();
            Assert.Equal("You have not enought crystalls!", title.text);
            ShopManager.SetHardError();
            Assert.Equal("You have not enought gold!", title.text);
        }

        /// <summary>In a continued game, the HUD's timed sale button opens the bag, the shop's tab and its coins, with no exception
        /// from its start to the quit; the host's shop opened as the not-enough-gold dialog opens it: a tile for each store product, the store sale's
        /// button that shows the sale, the ad button that pays crystals, and the remove-ads button gone once ads are bought off.</summary>
        [Fact]
        public void TheShopShowsTheStoreProductsItsSaleAndItsAdButtons()
        {
            using var clock = new LoopbackSite();
            // UTC times in the sale config's format, offset by a number of seconds from now.
            string Utc(double seconds) => DateTime.UtcNow.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss");
            // A sale for gold_pack that began a minute ago and ends in an hour; the product is
            // also registered with the purchase manager so the shop can show its tile.
            File.WriteAllText(Path.Combine(DataPath, StoreSaleController.CONFIG_NAME),
                "{\"Configs\":[{\"SKU\":\"gold_pack\",\"StartTime\":\"" + Utc(-60) + "\",\"EndTime\":\"" + Utc(3600) + "\"}]}");
            UM_InAppPurchaseManager.Products.Add(new UM_InAppProduct { id = "gold_pack", DisplayName = "Gold pack", LocalizedPrice = "$1", Texture = new Texture2D(4, 4) });
            var thrown = new List<string>();
            // Collects every exception log with its trace so the end of the test can look for one
            // raised from SaleButton.
            Application.LogCallback onException = (text, trace, type) => { if (type == LogType.Exception) thrown.Add(text + trace); };
            Application.logMessageReceived += onException;
            try
            {
                LoadGame();   // a first run with its save, then the game again, its clock known: the HUD's sale shows in a continued game
                UnityEngine.Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);
                // Reset without Quit, then the scenes load again over the saved game, making it a
                // continued game where the HUD's timed sale appears.
                Engine.Reset();
                Host.GameScenes.Load();
                Engine.Frame(2);
                var timed = Game.UI.GameUIManager.Instance.transform.Find("GameCanvas/Hud/TimedSale");
                Assert.True(timed.Find("SaleButton").gameObject.activeInHierarchy);
                timed.Find("SaleButton").GetComponent<Button>().onClick.Invoke();
                var shop = UnityEngine.Object.FindObjectOfType<GameUI.Shop.GameShopUIController>().transform;
                Assert.Equal(800f, shop.Find("Content").localPosition.y);   // at the coins
                Assert.False(timed.gameObject.activeSelf);
                // Opening the hard shop fills the gold section with one tile for the registered
                // product.
                ShopManager.OpenHardShop();
                Engine.Frame();
                Assert.Equal("Gold pack", Assert.Single(shop.Find("Content/Gold").GetComponentsInChildren<BillingItem>()).transform.Find("nameText").GetComponent<Text>().text);
                var sale = shop.Find("Content/Sale/SaleButton");
                Assert.True(sale.gameObject.activeSelf);
                // About an hour is left, shown as 00:59:xx.
                Assert.StartsWith("00:59:", sale.Find("Timer").GetComponent<Text>().text);
                sale.GetComponent<Button>().onClick.Invoke();
                Assert.True(shop.Find("Content/Sale/SaleView").gameObject.activeSelf);

                // The crystals ad button requests a rewarded video; one finished video pays 100
                // SOFT.
                shop.Find("Content/Crystals/WatchAd").GetComponent<Button>().onClick.Invoke();
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(1, "reward");
                Assert.Equal(100, Wallet.GetCurrency("SOFT"));
                var noAds = shop.Find("Content/NoAds/RemoveAds").gameObject;
                Assert.True(noAds.activeSelf);
                // Buying NO_ADS removes the remove-ads button at once, without a frame.
                ShopManager.Activate(new ShopBalance { ShopKey = "NO_ADS" });
                Assert.False(noAds.activeSelf);
                // Quitting runs the teardown path, so exceptions raised while quitting are
                // collected too.
                Engine.Quit();
                Assert.DoesNotContain(thrown, x => x.Contains("SaleButton"));
            }
            finally { UM_InAppPurchaseManager.Products.Clear(); AdvertiseManager.IsAdsDisabled = false; Application.logMessageReceived -= onException; }
        }

        [Fact]
        public void SaleButtonsShowOnlyWhileTheSaleRuns()
        {
            StartClock();
            // Times come from the game clock rather than the machine clock, so the sale window
            // sits relative to the server date.
            string Utc(double seconds) => TimeManager.CurrentDateTime.ToUniversalTime().AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(Path.Combine(DataPath, StoreSaleController.CONFIG_NAME),
                "{\"Configs\":[{\"SKU\":\"gold_pack\",\"StartTime\":\"" + Utc(-60) + "\",\"EndTime\":\"" + Utc(90) + "\"}]}");
            Add<StoreSaleController>("Sales");
            var text = Add<Text>("Timer");
            var unknown = Set(Add<ShowSaleButton>("SaleButton"), "_timer", text);   // a product the store does not sell
            UM_InAppPurchaseManager.Products.Add(new UM_InAppProduct { id = "gold_pack" });
            try
            {
                var button = Set(Add<ShowSaleButton>("SaleButton"), "_timer", text);
                // Marks the game as continued, the case in which the timed button shows.
                GlobalGameManager.IsNewGame = false;
                var root = new GameObject("TimedRoot");
                Set(Set(Add<TimedSaleButton>("TimedSale"), "_timer", text), "_buttonRoot", root);
                Engine.Frame();
                Assert.False(unknown.gameObject.activeSelf);
                Assert.True(button.gameObject.activeSelf);
                // The sale runs from 60 s before to 90 s after now, so about 89 s remain, read as
                // 00:01:2x.
                Assert.StartsWith("00:01:2", text.text);
                Assert.True(root.activeSelf);
                // One second per frame makes RunFor step the clock in whole seconds.
                Engine.FrameTime = 1f;
                Engine.RunFor(61);
                Assert.False(root.activeSelf);   // the timed button shows for a minute
                Assert.True(button.gameObject.activeSelf);
                // Thirty more seconds reach 91 seconds after the start, past the 90-second end, so
                // the sale button hides.
                Engine.RunFor(30);
                Assert.False(button.gameObject.activeSelf);
            }
            finally { UM_InAppPurchaseManager.Products.Clear(); }
        }
    }
}
