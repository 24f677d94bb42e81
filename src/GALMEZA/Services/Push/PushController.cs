/*
 * Single entry point for push notifications. Local pushes go to an AndroidPushService (LocalDummy
 * off Android) created in OnAwake. Remote messages are polled every five seconds from a GCMRemote
 * that is built on first use. Batches that GCMRemote hands back are rebroadcast through the static
 * OnRemoteMessageRecievedEvent, which listeners subscribe to. Both services are disposed with the
 * controller.
 */
using System;
using System.Collections.Generic;

using GALMEZA.Services.Push.Behaviors;
using GALMEZA.Services.Push.Data;

using UnityEngine;

namespace GALMEZA.Services.Push
{
    /// <summary>
    /// 1.Common interface.
    /// 2.Remote messages handled by behaviors, then sends to PushListener ,
    ///   which handle, save data and display notifications and dailyBonus.
    /// </summary>
    public class PushController : SingletonMonoBehaviour<PushController>
    {

        public static event OnMessageRecievedDelegate OnRemoteMessageRecievedEvent;

        ILocalPushService _localBehavior;

        IRemotePushService remoteBehavior;

        /// <summary>
        /// Builds the GCMRemote at the first poll. Its constructor already loads a message, so that
        /// first poll loads twice.
        /// </summary>
        private IRemotePushService _remoteBehavior
        {
            get
            {
                if(remoteBehavior != null)
                {
                    return remoteBehavior;
                }
                remoteBehavior = new GCMRemote(OnRemoteMsgRecieved);
                return remoteBehavior;
            }
        }


        //singleton
        protected override void OnAwake()
        {
            base.OnAwake();
            _localBehavior = Application.platform == RuntimePlatform.Android ? (ILocalPushService)new AndroidPushService() : new LocalDummy();
            // Polling starts at once and repeats every 5 seconds. It is invoked by method name, so
            // renaming UpdateRemoteMessages stops polling without an error.
            InvokeRepeating("UpdateRemoteMessages", 0, 5f);
        }

        protected override void OnReleaseResource()
        {
            _localBehavior.Dispose();
            if (remoteBehavior != null)
                remoteBehavior.Dispose();
        }

        public void CreatePush(string title, string msg, DateTime fireTime)
        {
            _localBehavior.CreatePush(title, msg, fireTime);
        }

        public void CancelLocalPushes()
        {
            _localBehavior.CancelAllNotifications();
        }

        private void UpdateRemoteMessages()
        {
            _remoteBehavior.LoadMessage();
        }

        private void OnRemoteMsgRecieved(List<RemoteData> data)
        {

            Debug.Log("invoke callback in push controller");
            if (OnRemoteMessageRecievedEvent != null)
            {
                OnRemoteMessageRecievedEvent(data);
            }
        }

    }
}
