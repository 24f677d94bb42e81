/*
 * Local push service whose methods are all empty, so pushes created through it are dropped and
 * cancelling does nothing.
 */
using System;

namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class LocalDummy : ILocalPushService
    {
        public void CreatePush(string title, string message, DateTime fireTime)
        {
        }

        public void CancelAllNotifications()
        {
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
