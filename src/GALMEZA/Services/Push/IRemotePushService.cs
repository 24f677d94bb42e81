// Polls for remote push messages.
using System;

namespace GALMEZA.Services.Push
{
    public interface IRemotePushService : IDisposable
    {
        void LoadMessage();
    }
}
