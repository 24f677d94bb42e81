// Schedules and cancels local notifications.
using System;

namespace GALMEZA.Services.Push
{
    public interface ILocalPushService : IDisposable
    {
        void CreatePush(string title, string message, DateTime fireTime);
        void CancelAllNotifications();
    }
}
