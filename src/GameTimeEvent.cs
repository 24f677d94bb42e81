using UnityEngine;
using GALMEZA.Game.GlobalMap;

public class GameTimeEvent : MonoBehaviour
{
    public TimeEvent TimeEvent;

    public virtual string EVENT_KEY { get { throw new System.Exception("EVENT_KEY NOT INITED"); } }

    public void CheckIsActive(WreckManager manager)
    {
        if (TimeEvent == null || !TimeEvent.IsInited) {
            Debug.LogError("TimeEvent == null");
            Initialize();
        }
        if (TimeEvent.IsActive()) {
            // The generator follows from the start time, so the same event picks the same
            // generator (and its saved layout) after a restart.
            manager.AddEvent(EVENT_KEY, manager.Awalible[(int)(TimeEvent.StartTime.Ticks / System.TimeSpan.TicksPerSecond % manager.Awalible.Length)]);
        }
        if (TimeEvent.IsEnded()) {
            Debug.LogError("TimeEvent.IsEnded()");
            Initialize();
            manager.RemoveEvent(EVENT_KEY);
        }
    }
    public virtual void Initialize()
    {
        Debug.LogError("Not Implemented.");
    }
    void OnDisable()
    {
        Dispose();
    }
    protected virtual void Dispose() {
 
        if (TimeEvent != null)
            TimeEvent.Dispose();
    }
}
