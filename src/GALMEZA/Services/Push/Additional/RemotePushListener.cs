/*
 * Receives remote push batches from PushController and passes each message to its handlers; Start
 * adds a single GoldHandler and shows the daily bonus when a day can be taken. Start also hooks the Firebase token and message events, which are
 * only logged here. Within one batch the gold handler acts at most once: after it handles a
 * message, it is skipped for the rest of that batch.
 */
using System.Collections.Generic;
using Firebase.Messaging;
using GALMEZA.Services.DailyBonus;
using GALMEZA.Services.Push;
using GALMEZA.Services.Push.Additional.NotificationHandlers;
using GALMEZA.Services.Push.Data;
using UnityEngine;

namespace GALMEZA.Services.Push.Additional
{
    public class RemotePushListener : MonoBehaviour
    {
        const string GOLD_DATA = "day";

        #region HANDLERS

        private List<INotificationHandler> _handlers = new List<INotificationHandler>();

        #endregion

        //if any handler handle it's messages
        bool _isGoldAlreadyHandled;

        public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
        {
            Debug.Log("GCM_REMOTE::Received Registration Token: " + token.Token);
        }

        public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
        {
            Debug.Log("GCM_REMOTE::Received a new message from: " + e.Message.From);
        }

        void Start()
        {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            _handlers.Add(new GoldHandler());
            PushController.OnRemoteMessageRecievedEvent += OnRemoteMessagesRecievedEventHandler;
            DailyBonusData.Show();
        }

        void OnDisable()
        {
            PushController.OnRemoteMessageRecievedEvent -= OnRemoteMessagesRecievedEventHandler;
        }

        void OnRemoteMessagesRecievedEventHandler(List<RemoteData> dataset)
        {
            foreach (var message in dataset)
            {
                Debug.Log("LISTENER::RECIEVED DATA");
                // A null message or missing data stops the whole remaining batch, not just this
                // entry.
                if (message == null || message.recievedData == null)
                {
                    break;
                }
                foreach (var handler in _handlers)
                {
                    if (handler is GoldHandler)
                    {
                        if (_isGoldAlreadyHandled == false)
                        {
                            _isGoldAlreadyHandled = handler.HandleNotification(message);
                        }
                    }
                }
            }
            // Reset after each batch so the next batch can grant gold again; for example, three
            // messages with a day key in one batch trigger a single AddDay.
            _isGoldAlreadyHandled = false;
        }
    }
}
