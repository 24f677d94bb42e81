/*
 * Base for the Appodeal callback listeners: each one reports its ad type bit and counts the
 * pending show requests.
 */
using System;
using UnityEngine;

namespace GALMEZA.Plugins.Advertise.Appodeal
{
    public abstract class AdListener : IAdListener
    {
        public static Action OnAdShow = () => { };

        public int CountAdsToShow = 0;

        public abstract int ListenerType { get; }
        public abstract void Init(bool state);
        protected void Print(string text)
        {
            Debug.Log(text);
        }
    }
}
