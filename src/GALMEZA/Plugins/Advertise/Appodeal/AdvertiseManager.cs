/*
 * Persistent singleton that starts Appodeal, owns the three ad listeners and handles every ad
 * request. Awake restores the disabled flag from SafePlayerPrefs and, unless ads are off, sets up
 * Appodeal and the listeners. RequestAds shows a loaded ad. Otherwise it caches the ad and,
 * depending on ShowFailBehavior, shows an error or queues a show on the matching listener. Scene
 * loads and returns from a long pause also trigger requests; pause-triggered requests are limited
 * to one per five minutes.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using AppodealAds.Unity.Api;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    using Appodeal = AppodealAds.Unity.Api.Appodeal;
    public class AdvertiseManager : AutoSingletonMonoBehaviour<AdvertiseManager>
    {
        public const string IS_ADS_DISABLED_KEY = "IS_ADS_DISABLED_KEY";

        /// <summary>
        /// Order matters: ListenerByType returns the first match, checking non-skippable video,
        /// then rewarded, then interstitial.
        /// </summary>
        public static AdListener[] AdsListeners = { new NonSkippableVideoAdListener(), new RewardedAdListener(), new InterstitialAdListener() };

        static private bool _isAdsDisabled = false;
        static public bool IsAdsDisabled
        {
            get
            {
                return _isAdsDisabled;
            }

            // The change event fires only when the value differs, but the flag is saved every
            // time. Turning ads off also switches the listeners off. Turning them back on only
            // stores the flag, because Appodeal and listener setup run only in Initialize.
            set
            {
                if(value != _isAdsDisabled)
                    OnAdsDisableChange(value);

                SafePlayerPrefs.SetInt(IS_ADS_DISABLED_KEY, value ? 1 : 0);
                _isAdsDisabled = value;
                Debug.LogWarning("[AdvertiseManager] IsAdsDisabled: " + _isAdsDisabled);
                if (_isAdsDisabled)
                    SetActiveListeneers(false);
            }
        }

        public override bool DontDestroy
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets what RequestAds does when the requested ad is not loaded yet: only cache it, queue
        /// a show for when it loads, or show an error dialog.
        /// </summary>
        public enum ShowFailBehavior : byte
        {
            JustCache,
            ShowOnLoad,
            ShowError
        }

        static public event Action<bool> OnAdsDisableChange = (bool state) => { };

        public event Action OnInitFinished = () => { };
        [SerializeField]
        private string appKey = "PLACE KEY HERE";

        private int _avalibleTypes = ((int)AppodealAdType.RewardedVideo | (int)AppodealAdType.Interstitial | (int)AppodealAdType.NonSkippableVideo);
        
        private readonly string[] _adsLevels = { "NONE" };
        private const bool IS_TEST = false;

        /// <summary>
        /// With JustCache, the interstitial shows only if it is already loaded; otherwise it is
        /// only cached.
        /// </summary>
        private Action _pauseAds = () => 
        {
            AdvertiseManager.Instance.RequestAds((int)AppodealAdType.Interstitial, AdvertiseManager.ShowFailBehavior.JustCache);
        };

        private const int INACTIVE_SHOW_TIME = 70;

        private DateTime _pauseDateTime;
        /// <summary>
        /// Earliest pause start that may trigger another interstitial request; it stays at its
        /// default until the first such request, so the first long pause is not blocked.
        /// </summary>
        private DateTime _showNextTime;
        private IEnumerator _delayIEnumerator = null;
        private YieldInstruction _delay = new WaitForSeconds(3f);

        private const int AD_COINS_REWARD = 5;

        private void Awake()
        {
            base.Awake();
            // Written to the field rather than the property, so startup neither raises the change
            // event nor writes the flag back. It must come before Initialize, which checks it.
            _isAdsDisabled = SafePlayerPrefs.GetInt(IS_ADS_DISABLED_KEY, 0) > 0;
            Initialize();
        }

        // Use this for initialization
        void Start()
        {
        }

        private void Initialize()
        {
            if (IsAdsDisabled)
            {
                // Rewarded videos still pass RequestAds with ads off, so they keep Appodeal and their listener.
                Appodeal.initialize(appKey, (int)AppodealAdType.RewardedVideo);
                ListenerByType((int)AppodealAdType.RewardedVideo).Init(true);
                return;
            }
            Appodeal.disableNetwork("inmobi");
            Appodeal.disableNetwork("vungle");
            Appodeal.initialize(appKey, _avalibleTypes);
            Appodeal.cache(_avalibleTypes);
            SetActiveListeneers(true);
            // Raised only when ads are enabled, because the early return skips it.
            OnInitFinished();
        }

        static public void SetActiveListeneers(bool state)
        {
            for (int i = 0; i < AdsListeners.Length; i++)
            {
                AdsListeners[i].Init(state);
            }
        }

        void OnEnable()
        {
            SceneManager.sceneLoaded += SceneLoaded;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (_adsLevels.Contains(scene.name))
            {
                Debug.Log("[AdvertiseManager] -> Show Ads On Scene Load");
                RequestAds((int)AppodealAdType.RewardedVideo, ShowFailBehavior.ShowOnLoad);
            }
        }

        void OnApplicationPause(bool state)
        {
            if (state)
            {
                _pauseDateTime = DateTime.Now;
            }
            else
            {
                // Blocked when no pause was recorded or the pause began before _showNextTime.
                // After a request at minute 0, the next one needs a pause that starts after minute
                // 5.
                if(_pauseDateTime == default(DateTime) || DateTime.Compare(_pauseDateTime, _showNextTime) < 0)
                {
                    Debug.Log("[AdvertiseManager] -> Pause Ads NEXT_TIME Block.");
                    return;
                }

                TimeSpan distance = DateTime.Now - _pauseDateTime;
                // Only pauses longer than 70 seconds count: a 71-second absence triggers a
                // request, a 70-second one does not.
                if (distance.TotalSeconds > INACTIVE_SHOW_TIME)
                {
                    if (_delayIEnumerator != null)
                    {
                        StopCoroutine(_delayIEnumerator);
                    }

                    Debug.Log("[AdvertiseManager] -> Pause Ads. " + distance.TotalSeconds);
                    _showNextTime = DateTime.Now.AddMinutes(5);
                    // Any earlier pending request was stopped above, so only this one runs, 3
                    // seconds after resuming.
                    _delayIEnumerator = Delay(_delay, _pauseAds);
                    StartCoroutine(_delayIEnumerator);
                }
                else
                    Debug.Log("[AdvertiseManager] -> Pause Ads INACTIVE_SHOW_TIME Block.");
            }
        }

        IEnumerator Delay(YieldInstruction delay, Action action)
        {
            yield return delay;
            action();
        }
        
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Appodeal.onResume();
            }
        }
        
        AdListener ListenerByType(int type)
        {
            for (int i = 0; i < AdsListeners.Length; i++)
            {
                // Matches when all of a listener's type bits are present in type. With
                // RewardedVideo and Interstitial together, non-skippable video does not match and
                // the rewarded listener is returned. Returns null when nothing matches.
                if ((AdsListeners[i].ListenerType & type) == AdsListeners[i].ListenerType)
                {
                    return AdsListeners[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Provides win for player: AdType == RewardedVideo
        /// </summary>
        /// <param name="adTypes"></param>
        public void RequestAds(int adTypes, ShowFailBehavior showType = ShowFailBehavior.JustCache)
        {
            Debug.Log("[AdvertiseManager] Request Ads: " + adTypes + " " + showType);

            //Если включен просмотр рекламы и есть колбэк на просмотр - то не проверяем возможность просмотра
            if ((adTypes & (int)AppodealAdType.RewardedVideo) == 0 || !RewardedAdListener.HaveRewardCallback())
            {
                if (IsAdsDisabled)
                    return;
            }

            if (Appodeal.isLoaded(adTypes))
            {
                GoogleAnalyticsService.SendPage("Ads", "CountAdsToShow: 1", true);
                Appodeal.show(adTypes);
            }
            else
            {
                switch (showType)
                {
                    case ShowFailBehavior.ShowError:
                        if (ErrorDialog.HasInstance)
                            ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.RewardNotReady);
                        else
                            ErrorDialog.CreateInstance(this, () => ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.RewardNotReady));
                        break;

                    case ShowFailBehavior.ShowOnLoad:
                        // The matching listener then shows the ad from its loaded callback; every
                        // unloaded request is cached below, whatever the fail behavior.
                        ListenerByType(adTypes).CountAdsToShow++;
                        break;
                }

                Appodeal.cache(adTypes);
            }
        }
    }
}
