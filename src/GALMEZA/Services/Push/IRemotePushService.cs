// Missing type: polls for remote push messages.
namespace GALMEZA.Services.Push
{
    public interface IRemotePushService
    {
        void LoadMessage();
    }
}
