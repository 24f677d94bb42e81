// Library stand-in: Firebase (app dependency check, Cloud Messaging events, Remote Config); no Firebase service is reached: no message arrives, and a fetch brings remote values only from the server that FirebaseRemoteConfig.ServerUrl names (a JSON object of key to text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Always Available here, and FixDependenciesAsync completes at once; Firebase checks the
        /// device's Google Play services on Android.
        /// </summary>
        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
        public static Task FixDependenciesAsync() { return Task.CompletedTask; }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public sealed class FirebaseMessage
    {
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        public string CollapseKey { get; set; }
        public string Priority { get; set; }
        public TimeSpan TimeToLive { get; set; }
        public byte[] RawData { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        public FirebaseNotification Notification { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// Neither event is ever raised in this stub, so no message or token reaches the game.
        /// </summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public enum FetchFailureReason { Invalid, Throttled, Error }

    public struct ConfigValue
    {
        public string StringValue { get; private set; }
        public ConfigValue(string value) { StringValue = value; }
    }

    public sealed class ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        public DateTime ThrottledEndTime { get; internal set; }
    }

    /// <summary>Keeps the defaults set by SetDefaults and answers them; a fetch GETs ServerUrl (status Success) or, with no server, ends in Failure.</summary>
    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, object> s_defaults = new Dictionary<string, object>();
        static readonly Dictionary<string, string> s_active = new Dictionary<string, string>();
        static Dictionary<string, string> s_fetched;

        /// <summary>Setting: the server that answers a fetch with the remote values; null: none.</summary>
        public static string ServerUrl;

        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static IEnumerable<string> Keys { get { return s_active.Keys.Union(s_defaults.Keys).ToList(); } }

        public static void SetDefaults(IDictionary<string, object> defaults) { s_defaults = new Dictionary<string, object>(defaults); }

        public static ConfigValue GetValue(string key)
        {
            string value;
            object def;
            if (s_active.TryGetValue(key, out value)) return new ConfigValue(value);
            return new ConfigValue(s_defaults.TryGetValue(key, out def) && def != null ? Convert.ToString(def, System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
        }

        /// <summary>
        /// cacheExpiration is ignored here, so every call fetches again, and the failure reason is
        /// never Throttled; Firebase keeps serving its cached values until they are older than
        /// cacheExpiration and can refuse to fetch too often.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Info.FetchTime = DateTime.Now;
            Info.LastFetchStatus = LastFetchStatus.Pending;
            var url = ServerUrl;
            return Task.Run(async () =>
            {
                try
                {
                    if (url == null) throw new InvalidOperationException("no remote config server");
                    using (var http = new System.Net.Http.HttpClient())
                        s_fetched = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(await http.GetStringAsync(url));
                    Info.LastFetchStatus = LastFetchStatus.Success;
                }
                catch (Exception)
                {
                    Info.LastFetchStatus = LastFetchStatus.Failure;
                    Info.LastFetchFailureReason = FetchFailureReason.Error;
                }
            });
        }

        /// <summary>Makes the fetched values the active ones; false when nothing was fetched.</summary>
        public static bool ActivateFetched()
        {
            if (s_fetched == null) return false;
            foreach (var pair in s_fetched) s_active[pair.Key] = pair.Value;
            s_fetched = null;
            return true;
        }
    }
}
