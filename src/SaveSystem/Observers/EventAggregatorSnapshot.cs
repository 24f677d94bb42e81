/*
 * JSON shape for the event aggregator save: a single dictionary of received events.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SaveSystem.Observers
{
    public class EventAggregatorSnapshot : AbstractSnapshot
    {
        public Dictionary<string, string> RecievedEvents;

        /// <summary>
        /// Used by Json.NET when loading; RecievedEvents is then filled from the JSON.
        /// </summary>
        [JsonConstructor]
        public EventAggregatorSnapshot() { }

        public EventAggregatorSnapshot(EventAggregator aggr)
        {
            RecievedEvents = aggr.GetRecievedEvents();
        }

        public override string GetData()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
