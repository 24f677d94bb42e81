/*
 * Singleton entry point for crash reporting. On Awake it starts one session with the serialized
 * API key, and from then on it forwards every error and exception that Unity logs to the platform
 * behaviour. That behaviour is chosen and cached on first use, so every call shares one instance.
 */
using UnityEngine;


namespace GALMEZA.Plugins.Splunk
{
    public class SplunkController : SingletonMonoBehaviour<SplunkController>
    {
        [SerializeField]
        private string _defaultAPIKey = string.Empty;
        public string DefaultAPIKey 
        {
            get
            {
                return _defaultAPIKey;
            }
        }

        private ISplunkBehavior _behavior;

        public bool IsSessionStarted { get; private set; }

        void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Warnings and plain logs are not reported. The log condition is sent as the message
            // and the stack trace as the cause.
            if (type == LogType.Error || type == LogType.Exception)
            {
                GetPlatformBehavior().LogException(condition, stackTrace);
            }
        }

        public void LogException( string condition, string stackTrace )
        {
           GetPlatformBehavior().LogException(condition , stackTrace );
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            InitAndStartSession(_defaultAPIKey, true);
        }
        private void InitAndStartSession(string apiKey, bool enableDebug)
        {
            // The flag makes any later call do nothing, which also stops the log handler from
            // being subscribed twice.
            if (!IsSessionStarted)
            {
                IsSessionStarted = true;
                GetPlatformBehavior().InitAndStartSession(apiKey, enableDebug);
                Application.logMessageReceived += Application_logMessageReceived;
            }
        }

        private ISplunkBehavior GetPlatformBehavior()
        {
            if (_behavior != null)
            {
                return _behavior;
            }

            // if platform is Android
            if (Application.platform == RuntimePlatform.Android)
            {
                _behavior = new Android.SplunkBinderAndroid();
            }

            // if platform is IOs
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                
            }

            // Any platform that has not assigned a behaviour by this point gets the dummy
            // behaviour.
            if (_behavior == null)
            {
                _behavior = new Dummy.DummySplunkBehavior();
            }

            return _behavior;
        }

        public void CallCrash()
        {
            GetPlatformBehavior().CreateCrash();
        }

        public void SetUserID( string info )
        {
            GetPlatformBehavior().SetUserID(info);
        }
    }
}
