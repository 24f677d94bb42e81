// Callback with the remote push messages just received.
using System.Collections.Generic;
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push
{
    public delegate void OnMessageRecievedDelegate(List<RemoteData> data);
}
