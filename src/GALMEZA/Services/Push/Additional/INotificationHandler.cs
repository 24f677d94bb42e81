// Acts on one remote push message; true when handled.
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push.Additional
{
    public interface INotificationHandler
    {
        bool HandleNotification(RemoteData data);
    }
}
