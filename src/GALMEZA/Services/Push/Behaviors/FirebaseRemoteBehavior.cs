/*
 * Remote push source built on Firebase Messaging. The constructor checks Firebase dependencies
 * and, if they are not ready, tries to fix them asynchronously before subscribing. Once they are
 * ready, Initialize attaches the message and token handlers and stores the callback. Each incoming
 * message is checked for null and error, logged field by field, and converted to a RemoteData
 * holding its data map, title and body. LoadMessage does nothing because messages arrive through
 * events, and Dispose detaches both handlers.
 */
using Firebase;
using Firebase.Messaging;
using GALMEZA.Services.Push.Data;
using System.Collections.Generic;
using UnityEngine;

namespace GALMEZA.Services.Push.Behaviors
{
    //Remote listener.
    public sealed class FirebaseRemoteBehavior : IRemotePushService
    {
        const string DEBUG_TITLE = "REMOTE_MSG_RECIEVED::";

        OnMessageRecievedDelegate _recievedCallback;

        /// <summary>
        /// Starts as UnavailableOther and is overwritten by the first CheckDependencies call in the
        /// constructor.
        /// </summary>
        DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

        public FirebaseRemoteBehavior(OnMessageRecievedDelegate recievedCallback) {

            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available) {
                // The continuation runs when the fix attempt finishes and may run off Unity's main
                // thread. Initialize is reached only if a second dependency check reports
                // Available; otherwise an error is logged and no handlers are attached.
                FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available) {
                        Initialize(recievedCallback);
                    } else {
                        Debug.LogError(
                          "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                });
            } else {
                Initialize(recievedCallback);
            }
        }

        private void Initialize(OnMessageRecievedDelegate recievedCallback) {
            FirebaseMessaging.MessageReceived += OnMessageRecieved;
            FirebaseMessaging.TokenReceived += OnTokenRecieved;
            _recievedCallback = recievedCallback;
        }

        private void OnTokenRecieved(object sender, TokenReceivedEventArgs e)
        {
            Debug.Log("Token recieved:" + e.Token);    
        }

        public void OnMessageRecieved(object sender, MessageReceivedEventArgs e) {
            // Null arguments, a null message, or a message carrying an Error string are logged and
            // dropped before any conversion.
            if (e == null) {
                Debug.Log("remote message event args is null");
                return;
            }

            if(e.Message == null) {
                Debug.Log("remote message is null");
                return;
            }
            //debug block
            if(string.IsNullOrEmpty(e.Message.Error) == false) {
                Debug.LogFormat("{0}{1}:{2}", DEBUG_TITLE, e.Message.Error, e.Message.ErrorDescription);
                return;
            }

            DebugMsg(e);

            // Starts as an empty map so a message without data still yields a non-null
            // recievedData. When data exists, it is copied into a new dictionary that the
            // RemoteData owns.
            var dictData = new Dictionary<string,string>();
            if(e.Message != null) {
                if(e.Message.Data != null) {
                    dictData = new Dictionary<string, string>(e.Message.Data);
                }
            }
            // Title and body stay empty for data-only messages that have no Notification part.
            var title = string.Empty;
            var body = string.Empty;
            if(e.Message.Notification != null) {
                title = e.Message.Notification.Title;
                body = e.Message.Notification.Body;
            }
            var remotePush = new RemoteData(e.Message.MessageId, title, body, dictData);
            if (_recievedCallback != null)
                _recievedCallback(new List<RemoteData> { remotePush });
        }


        public void Dispose() {

            FirebaseMessaging.MessageReceived -= OnMessageRecieved;
            FirebaseMessaging.TokenReceived -= OnTokenRecieved;

        }

        /// <summary>
        /// Logs each message field, then the title and body only when they are non-empty, then
        /// every data pair and the raw payload.
        /// </summary>
        void DebugMsg(MessageReceivedEventArgs e)
        {
            Debug.LogFormat("{0}CollapseKey:{1}", DEBUG_TITLE, e.Message.CollapseKey);
            Debug.LogFormat("{0}Error:{1}", DEBUG_TITLE, e.Message.Error);
            Debug.LogFormat("{0}ErrorDescription:{1}", DEBUG_TITLE, e.Message.ErrorDescription);
            Debug.LogFormat("{0}FROM:{1}", DEBUG_TITLE, e.Message.From);
            Debug.LogFormat("{0}MSG_ID:{1}", DEBUG_TITLE, e.Message.MessageId);
            Debug.LogFormat("{0}MSG_TYPE:{1}", DEBUG_TITLE, e.Message.MessageType);
            Debug.LogFormat("{0}Notification:{1}", DEBUG_TITLE, e.Message.Notification);
            Debug.LogFormat("{0}Priority:{1}", DEBUG_TITLE, e.Message.Priority);
            Debug.LogFormat("{0}Time_to_Live:{1}", DEBUG_TITLE, e.Message.TimeToLive);
            Debug.LogFormat("{0}To:{1}", DEBUG_TITLE, e.Message.To);
            if(e.Message.Notification != null) {
                if(string.IsNullOrEmpty(e.Message.Notification.Title) == false) {
                    Debug.LogFormat("{0}Title:{1}", DEBUG_TITLE, e.Message.Notification.Title);
                }
                if(string.IsNullOrEmpty(e.Message.Notification.Body) == false) {
                    Debug.LogFormat("{0}Body:{1}", DEBUG_TITLE, e.Message.Notification.Body);
                }
            } else {
                Debug.Log("e.message.notification is null");
            }

            foreach(var param in e.Message.Data) {
                Debug.LogFormat("KEY:{0},VALUE:{1}", param.Key, param.Value);
            }

            Debug.LogFormat("{0}raw notification data:{1}", DEBUG_TITLE, e.Message.RawData);
        }

        /// <summary>
        /// Empty because messages arrive through the MessageReceived event.
        /// </summary>
        public void LoadMessage() { }
    }
}
