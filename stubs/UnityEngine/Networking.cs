// Engine stand-in: UnityEngine.Networking download handlers (src only subclasses DownloadHandlerScript; no request in src drives one).
namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : System.IDisposable
    {
        public byte[] data => GetData();
        protected virtual byte[] GetData() => null;
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        public virtual void Dispose() { }
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript() { }
        public DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }
}
