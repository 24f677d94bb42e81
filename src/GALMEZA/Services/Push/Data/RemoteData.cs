/*
 * Holds one push message. The properties have private setters and are set only in the constructor,
 * which stores the data dictionary as passed rather than copying it.
 */
using System.Collections.Generic;

namespace GALMEZA.Services.Push.Data
{
    //Classed which contains handled and received push-notification data.
    public sealed class RemoteData
    {
        public Dictionary<string, string> recievedData { get; private set; }

        public string Title { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// Empty for messages parsed by GCMRemote, which passes no id.
        /// </summary>
        public string MessageID { get; private set; }

        public RemoteData(string messageID, string title, string msg, Dictionary<string, string> recievedData)
        {
            this.recievedData = recievedData;
            Title = title;
            Message = msg;
            MessageID = messageID;
        }
    }
}
