/*
 * Creates a TimeEvent under this event's key with 0 and WreckManager.WRECK_MINUTES_LENGTH as its
 * numbers, or, if one already exists, disposes, deletes and re-initializes it.
 */
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Game.GlobalMap;

public class FirstWreckEvent : GameTimeEvent
{
    public override string EVENT_KEY { get { return "FIRST_WRECK";}}
    public override void Initialize ()
    {
        if (this.TimeEvent != null) {
            this.TimeEvent.Dispose();
            this.TimeEvent.Delete();
            this.TimeEvent.Initialization(false);
            return;
        }
        this.TimeEvent = new TimeEvent(EVENT_KEY, 0f, WreckManager.WRECK_MINUTES_LENGTH);
        this.TimeEvent.Initialization(false);
    }
}
