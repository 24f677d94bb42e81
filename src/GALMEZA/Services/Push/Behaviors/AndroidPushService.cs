/*
 * Local push service for Android. CreatePush ignores fire times that are not after the current UTC
 * time, then moves the rest out of quiet hours through PushUtility.SetSilent and schedules it.
 */
using System;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class AndroidPushService : ILocalPushService
    {
        public AndroidPushService()
        {
        }

        public void CreatePush(string title, string message, DateTime fireTime)
        {
            if (fireTime.CompareTo(DateTime.UtcNow) <= 0)
            {
                return;
            }
            PushUtility.SetSilent(ref fireTime);
            int fireDelay = (int)(fireTime - DateTime.UtcNow).TotalSeconds;
            AndroidNotificationManager.Instance.ScheduleLocalNotification(title, message, fireDelay);
        }

        public void CancelAllNotifications()
        {
        }

        public void Dispose()
        {
        }
    }
}
