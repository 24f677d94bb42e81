/*
 * Creates a TimeEvent under this event's key with 24 × WRECK_MINUTES_LENGTH (1440) and
 * WRECK_MINUTES_LENGTH, passing Notify to Initialization. An existing one is disposed, deleted and
 * re-initialized instead.
 */
using UnityEngine;
using GALMEZA.Game.GlobalMap;

public class OfflineWreckEvent : GameTimeEvent
{
    public bool Notify;
    public override string EVENT_KEY { get { return "OFFLINE_DELAYED_WRECK";}}
    public override void Initialize ()
    {
        if (this.TimeEvent != null) {
            this.TimeEvent.Dispose();
            this.TimeEvent.Delete();
            this.TimeEvent.Initialization(false);
            return;
        }
        this.TimeEvent = new TimeEvent(EVENT_KEY, WreckManager.WRECK_MINUTES_LENGTH * 24, WreckManager.WRECK_MINUTES_LENGTH);
        this.TimeEvent.Initialization(Notify);
    }
}
