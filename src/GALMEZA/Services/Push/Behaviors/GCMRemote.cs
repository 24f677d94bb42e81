/*
 * Remote push source that uses the Google Cloud Messaging service wrapper and is polled through
 * LoadMessage. Each loaded last message is parsed into a RemoteData, buffered and removed from the
 * service, and then the next one is requested, so stored messages drain one at a time. When a load
 * comes back empty, the buffered batch is handed to the callback as a new list and the buffer is
 * cleared. Push received and push launched events are only logged.
 */
using GALMEZA.Services.Push.Data;
using SA.Common.Pattern;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class GCMRemote : IRemotePushService
    {
        private const string GCM_DEBUG_TITLE = "GCM_REMOTE::";

        private OnMessageRecievedDelegate _recivedCallback;

        private List<RemoteData> _recievedMessages = new List<RemoteData>();

        /// <summary>
        /// Keys containing any of these substrings, such as gcm.notification.title or from, are
        /// left out of the data map.
        /// </summary>
        private List<string> _ignore = new List<string>() { "gcm", "from", "google", "android", "collapse_key" };

        public GCMRemote(OnMessageRecievedDelegate recievedCallback)
        {
            _recivedCallback = recievedCallback;
            GoogleCloudMessageService.Instance.Init();
            GoogleCloudMessageService.Instance.RgisterDevice();
            GoogleCloudMessageService.ActionCouldMessageLoaded += OnMessageLoaded;
            GoogleCloudMessageService.ActionCMDRegistrationResult += OnRegistrationResult;
            GoogleCloudMessageService.ActionGCMPushReceived += OnPushRecieved;
            GoogleCloudMessageService.ActionGCMPushLaunched += OnPushRecieved;

            // Starts draining stored messages immediately instead of waiting for the first poll.
            LoadMessage();
        }

        public void LoadMessage()
        {
            GoogleCloudMessageService.Instance.LoadLastMessage();
        }

        void OnPushRecieved(string message, Dictionary<string, object> data)
        {
            Debug.Log(GCM_DEBUG_TITLE + message);
            foreach (var pair in data)
            {
                Debug.Log("GCM_REMOTE::" + "key:" + pair.Key + " value:" + pair.Value.ToString());
            }
        }

        private void OnMessageLoaded(string lastMessage)
        {
            if (string.IsNullOrEmpty(lastMessage) == true)
            {
                if (_recievedMessages.Count > 0)
                {
                    if (_recivedCallback != null)
                    {
                        // A copy is passed so that clearing the buffer next does not empty the
                        // list the receiver holds.
                        _recivedCallback(new List<RemoteData>(_recievedMessages));
                    }
                    _recievedMessages.Clear();
                }
                Debug.Log("GCM_REMOTE::last message is null");
                return;
            }

            Debug.Log(GoogleCloudMessageService.Instance.lastMessage);

            _recievedMessages.Add(HandleMessage(lastMessage));
            GoogleCloudMessageService.Instance.RemoveLastMessageInfo();
            // Requests the next stored message; the chain ends when a load returns empty.
            LoadMessage();
        }

        private void OnRegistrationResult(GP_GCM_RegistrationResult result)
        {
            Debug.LogFormat("GCM_REMOTE::On registration result.msg:{0}, \n id:{1}", result.Message, result.RegistrationDeviceId);
        }

        public void Dispose()
        {
            GoogleCloudMessageService.ActionCouldMessageLoaded -= OnMessageLoaded;
            GoogleCloudMessageService.ActionGCMPushReceived -= OnPushRecieved;
            GoogleCloudMessageService.ActionGCMPushLaunched -= OnPushRecieved;
            GoogleCloudMessageService.ActionCMDRegistrationResult -= OnRegistrationResult;
        }

        /// <summary>
        /// Parses comma-separated key=value text. For example, gcm.notification.title=Hi, day=1,
        /// from=5 gives the title Hi and the data {day: 1}, since the gcm and from keys are
        /// ignored. MessageID is left empty.
        /// </summary>
        RemoteData HandleMessage(string msg)
        {
            var splits = msg.Split(',');
            var dict = new Dictionary<string, string>();
            string title = string.Empty;
            string body = string.Empty;
            foreach (var pattern in splits)
            {
                var res = GetFromMessage(pattern);

                if (pattern.Contains("gcm.notification.title"))
                {
                    title = res.Value;
                }
                if (pattern.Contains("gcm.notification.body"))
                {
                    body = res.Value;
                }
                var includeKey = true;

                foreach (var ignore in _ignore)
                {
                    if (res.Key.Contains(ignore))
                    {
                        includeKey = false;
                    }
                }

                if (includeKey)
                {
                    // A key repeated within one message keeps its last value.
                    dict[res.Key] = res.Value;
                }
            }
            return new RemoteData(string.Empty, title, body, dict);
        }

        KeyValuePair<string, string> GetFromMessage(string pattern)
        {
            // A segment without '=' gives an empty value. With a=b=c the value is b, and values
            // containing commas were already split apart by the caller.
            var splits = pattern.Split('=');
            for (int i = 0; i < splits.Length; i++)
            {
                splits[i] = splits[i].Trim();
            }
            return new KeyValuePair<string, string>(splits[0], splits.Length > 1 ? splits[1] : string.Empty);
        }

        /// <summary>
        /// Treats the timestamp as milliseconds after the Unix epoch in UTC, so 1000 gives one
        /// second past it.
        /// </summary>
        DateTime UnixToDateTime(double timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp);
        }
    }
}
