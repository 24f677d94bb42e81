/*
 * Remote push service whose LoadMessage and Dispose do nothing.
 */
namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class RemoteDummy : IRemotePushService
    {

        public void Dispose()
        {
        }

        public void LoadMessage()
        {
        }
    }
}
