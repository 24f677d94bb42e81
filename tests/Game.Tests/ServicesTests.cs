using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AppodealAds.Unity.Api;
using GALMEZA.Plugins.Advertise.Appodeal;
using GALMEZA.Plugins.Splunk;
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
        readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        public ServicesTests() { Application.logMessageReceived += OnLog; }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        void OnLog(string condition, string stackTrace, LogType type) { _log.Enqueue(condition); }

        [Fact]
        public void RemotePushIsParsedAndDrainedByThePoll()
        {
            var batches = new List<List<RemoteData>>();
            OnMessageRecievedDelegate onPush = batches.Add;
            PushController.OnRemoteMessageRecievedEvent += onPush;
            try
            {
                GoogleCloudMessageService.Instance.lastMessage = "gcm.notification.title=Gift, gcm.notification.body=Gold for you, day=1, from=5";
                new GameObject("Push").AddComponent<PushController>();
                Engine.Frame();

                var push = Assert.Single(Assert.Single(batches));
                Assert.Equal("Gift", push.Title);
                Assert.Equal("Gold for you", push.Message);
                Assert.Equal(new Dictionary<string, string> { { "day", "1" } }, push.recievedData);
                Assert.Null(GoogleCloudMessageService.Instance.lastMessage);

                Engine.RunFor(6f);   // the next poll finds nothing left
                Assert.Single(batches);
            }
            finally { PushController.OnRemoteMessageRecievedEvent -= onPush; }
        }

        [Fact]
        public void LocalPushTimesMoveOutOfQuietHours()
        {
            DateTime Silent(DateTime t) { PushUtility.SetSilent(ref t); return t; }
            var today = DateTime.Today;
            Assert.Equal(today.AddDays(1).AddHours(10).ToUniversalTime(), Silent(today.AddHours(23.5)));
            Assert.Equal(today.AddHours(10).ToUniversalTime(), Silent(today.AddHours(7)));
            Assert.Equal(today.AddDays(1).AddHours(15).ToUniversalTime(), Silent(today.AddDays(1).AddHours(15)));
        }

        [Fact]
        public void RewardedVideoPaysQueuedRewardOnce()
        {
            var listener = new RewardedAdListener();
            listener.Init(true);
            int paid = 0, shown = 0;
            Action onShow = () => shown++;
            AdListener.OnAdShow += onShow;
            try
            {
                RewardedAdListener.OnRewardSuccess += () => paid++;
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(10, "gold");
                Appodeal.RewardedVideoListener.onRewardedVideoFinished(10, "gold");
                Assert.Equal(1, paid);
                Assert.Equal(2, shown);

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
                    listeners[i].CountAdsToShow = 2;
                    load[i]();
                    load[i]();
                    Assert.Equal(i + 1, shown);
                    Assert.Equal(0, listeners[i].CountAdsToShow);
                }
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
            var splunk = new GameObject("Splunk").AddComponent<SplunkController>();
            Assert.True(splunk.IsSessionStarted);
            Debug.LogError("reported to the dummy behaviour");
            splunk.LogException("message", "cause");
            Assert.Single(_log, l => l == "Dummy start session.");
        }

        [Fact]
        public void AnalyticsEventWithoutValueSendsZeroLabel()
        {
            GoogleAnalyticsService.SendEvent("Shop", "Open");
            Assert.Contains("[Analytics] event: Shop, Open, 0, 0", _log);
        }

        [Fact]
        public void RemoteConfigUsesTheCachedFileWhenFetchBringsNothing()
        {
            // The file a former successful fetch left on the device (FirebaseRemoteConfig.SaveToFile).
            var cached = new[] { new Pair("production_ip", "http://127.0.0.1:8090"), new Pair("statistics_ip", "http://127.0.0.1:8091") };
            GALMEZA.Patterns.Base.XmlSerial.WriteXml(DataPath + FirebaseRemoteConfig.SAVE_PATH, new PairArray(cached));

            var config = new GameObject("RemoteConfig").AddComponent<FirebaseRemoteConfig>();
            Engine.Frame();
            // The fetch ends (on a worker thread) in failure, which applies the cached values again.
            var wait = Stopwatch.StartNew();
            while (_log.Count(l => l.StartsWith("[Remote Config] Keys")) < 2 && wait.ElapsedMilliseconds < 5000) Thread.Sleep(10);

            Assert.Contains("[Remote Config] Fetch failed for unknown reason", _log);
            Assert.Equal("http://127.0.0.1:8090", FirebaseRemoteConfig.GetString("production_ip"));
            Assert.Equal("http://127.0.0.1:8091", Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("statistics_ip").StringValue);
            Assert.Equal(2, config.SettedPairs.Length);
        }

        [Fact]
        public void NotificationIdsSurviveASessionAndScheduleOnce()
        {
            var scheduled = AndroidNotificationManager.Instance.Scheduled;
            var auto = new AutoSavingNotification("AUTO_SAVE_PUSH");
            auto.Create("Island saved", "Your island is saved", 60);
            new SavedNotification("GIFT_PUSH", "Come back gift", "Come back", 3600);
            Engine.Reset();   // the next launch, same device

            var later = new AutoSavingNotification("AUTO_SAVE_PUSH");
            Assert.True(later.IsLoaded);
            Assert.Contains(scheduled, n => n.Id == later.NotificationId && n.Title == "Island saved");
            later.Delete();
            Assert.DoesNotContain(scheduled, n => n.Title == "Island saved");
            Assert.False(new AutoSavingNotification("AUTO_SAVE_PUSH").IsLoaded);

            new SavedNotification("GIFT_PUSH", "Come back gift", "Come back", 3600);
            Assert.Single(scheduled, n => n.Title == "Come back gift");
        }

        [Fact]
        public void AvatarPanelHiddenWhileSignedOut()
        {
            var indicator = new GameObject("GP").AddComponent<GPConnectionIndicator>();
            indicator.icon = new GameObject("Icon").AddComponent<Image>();
            indicator.icon.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            indicator.iconPanel = new GameObject("IconPanel");
            Engine.Frame();
            Assert.Null(indicator.icon.sprite);
            Assert.False(indicator.iconPanel.activeSelf);
        }

        [Fact]
        public void PlayGamesPanelExitUnloadsItsScene()
        {
            SceneManager.AddToBuild(PlayServicesUIController.SCENE_NAME);
            SceneManager.LoadScene(PlayServicesUIController.SCENE_NAME, LoadSceneMode.Additive);
            Engine.Frame();
            var panel = new GameObject("GoogleFriendsCanvas");
            SceneManager.MoveGameObjectToScene(panel, SceneManager.GetSceneByName(PlayServicesUIController.SCENE_NAME));
            var ui = panel.AddComponent<PlayServicesUIController>();
            ui.SendGiftRequest();
            ui.OpenInbox();
            ui.Exit();
            Engine.Frame();
            Assert.False(SceneManager.GetSceneByName(PlayServicesUIController.SCENE_NAME).isLoaded);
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
            slot.SetCallback("NO_ADS", sku => bought = sku);

            slot.AskConfirm();
            Assert.True(slot._confirmButtons.activeSelf);
            Assert.False(slot.Description.gameObject.activeSelf);
            slot.Unswer(false);
            Assert.Null(bought);
            Assert.True(slot.Description.gameObject.activeSelf);

            slot.AskConfirm();
            slot.Unswer(true);
            Assert.Equal("NO_ADS", bought);
            Assert.False(slot._confirmButtons.activeSelf);

            bought = null;
            slot.DoAsk = false;
            slot.AskConfirm();
            Assert.Equal("NO_ADS", bought);
        }
    }
}
