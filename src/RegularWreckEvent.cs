/*
 * Sets up the regular wreck event in one of three ways. An inited event is disposed, deleted and
 * re-initialized with Wait 90. Without a PlayerPrefs entry under the key, a new event gets 0.
 * Otherwise a new event gets 90.
 */
using UnityEngine;
using GALMEZA.Game.GlobalMap;

public class RegularWreckEvent : GameTimeEvent
{
    public override string EVENT_KEY { get { return "GAME_DELAYED_WRECK";}}
    public override void Initialize ()
    {
        if (this.TimeEvent != null && this.TimeEvent.IsInited) {
            this.TimeEvent.Dispose();
            this.TimeEvent.Delete();
            // Integer arithmetic: 60 + 60 / 2 = 90.
            this.TimeEvent.Wait = WreckManager.WRECK_MINUTES_LENGTH + WreckManager.WRECK_MINUTES_LENGTH/2;
            this.TimeEvent.Initialization(false);
            return;
        }
        // Without a PlayerPrefs entry under the event key, the new event uses 0 in place of 90.
        if (!PlayerPrefs.HasKey(EVENT_KEY)) {
            this.TimeEvent = new TimeEvent(EVENT_KEY, 0f, WreckManager.WRECK_MINUTES_LENGTH);
            this.TimeEvent.Initialization(false);
            return;
        }
        this.TimeEvent = new TimeEvent(EVENT_KEY, WreckManager.WRECK_MINUTES_LENGTH + WreckManager.WRECK_MINUTES_LENGTH/2, WreckManager.WRECK_MINUTES_LENGTH);
        this.TimeEvent.Initialization(false);
        return;

    }
}
