/*
 * Persists the event aggregator's received-event dictionary as JSON under "EAGGR". The constructor
 * loads the current global save at once, and later load events do the same for the given slot. New
 * games and empty saves leave the aggregator untouched.
 */
using GALMEZA.Game.SaveLoadModule;
using Newtonsoft.Json;

namespace SaveSystem.Observers
{
    public class EventAggregatorObserver : AbstractObserver
    {
        private EventAggregator _eventAggregator;
        private EventAggregatorSnapshot _snapshot;

        public EventAggregatorObserver(EventAggregator aggr)
        {
            _eventAggregator = aggr;
            OnLoadHandler(SaveController.GlobalSaveId);
        }

        protected override string SAVE_KEY => "EAGGR";

        protected override void OnLoadHandler(int Id)
        {
            if (GlobalGameManager.IsNewGame)
                return;
            var save = SaveController.GetKey<string>(SAVE_KEY, Id);
            if (string.IsNullOrEmpty(save))
                return;
            _snapshot = JsonConvert.DeserializeObject<EventAggregatorSnapshot>(save);
            ApplySnapshot();
        }

        protected override void OnSaveHandler(int saveID)
        {
            // A fresh snapshot is taken on each save, so the saved data reflects the aggregator at
            // that moment.
            _snapshot = new EventAggregatorSnapshot(_eventAggregator);
            SaveController.WriteKey(SAVE_KEY, _snapshot.GetData(), saveID);
        }

        protected override void ApplySnapshot()
        {
            _eventAggregator.SetRecievedEvents(_snapshot.RecievedEvents);
        }
    }
}
