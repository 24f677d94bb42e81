/*
 * Coordinates timed shipwreck events on the global map. Initialize runs on player start or from
 * the context menu. It initializes every event and generator and then checks the events, as also
 * happens whenever the map becomes active. Each event's CheckIsActive adds or removes entries in
 * Active, keyed by event key. Update writes the remaining time onto the active wrecks' pointers.
 * On save, generators found in Active are saved and all others are deleted.
 */
using System.Collections.Generic;
using UnityEngine;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.SaveLoadModule;

public class WreckManager : MonoBehaviour
{
    public ShipWreckGenerator[]  Awalible;
    public GameTimeEvent[] AllEvents;

    public Dictionary<string, ShipWreckGenerator> Active = new Dictionary<string, ShipWreckGenerator>();

    /// <summary>
    /// 60 × 60 = 3600. Constants may refer to ones declared below them.
    /// </summary>
    public const int WRECK_SECONDS_LENGTH = WRECK_MINUTES_LENGTH * 60;
    public const int WRECK_MINUTES_LENGTH = 60;
    public const string WRECK_KEY = "WRECK_INSTANCE";

    public void OnEnable() {
        GlobalMapController.OnGlobalMapSetActive += ListenSetActive;
        PlayerStats.OnPlayerStart += Initialize;
        SaveController.OnSave += Save;
    }
    void OnDisable() {
        GlobalMapController.OnGlobalMapSetActive -= ListenSetActive;
        PlayerStats.OnPlayerStart -= Initialize;
        SaveController.OnSave -= Save;
    }

	[ContextMenu("Initialize")]
	public void Initialize ()
    { 
        // Recreates the dictionary if it is null before the events use it.
        if (this.Active == null) {
            this.Active = new Dictionary<string, ShipWreckGenerator>();
        }
        foreach (var eventGen in AllEvents) {
            eventGen.Initialize();
        }
        foreach (var wreckGen in Awalible) {
            wreckGen.Initialize();
        }
        // Runs the same event check as map activation right away.
        ListenSetActive(true);
    }

    void ListenSetActive(bool state)
    {
        if (!state) return;

        foreach (var eventGen in AllEvents) {
            eventGen.CheckIsActive(this);
        }
    }
    public void AddEvent(string Key, ShipWreckGenerator gen)
    {
        // A key that is already active is ignored. A new one shows the generator's info and
        // focuses the map on it.
        if (!Active.ContainsKey(Key)) {
            GlobalMapController.Instance.infoPanel.SetInfo(gen.info);
            GlobalMapController.Instance.SetFocus(gen.transform.position);

            Debug.LogError("SetActive true" + Key);
            // SetActive(true) is called only for an inactive generator whose Load returns false.
            if (!gen.IsActive && !gen.Load()) gen.SetActive(true);
            
            Active.Add(Key, gen);
        }
    }
    public void RemoveEvent(string Key)
    {
        if (Active.ContainsKey(Key)) {

            Debug.LogError("SetActive false" + Key);
            // The wreck is deactivated and its pointer title cleared before the entry is removed.
            Active[Key].SetActive(false);

            Active[Key].info.pointer.SetTitle(null);
            Active.Remove(Key);
        }
    }
    void Update()
    {
        foreach (var eventGen in AllEvents) {
            // Every frame, each active event's pointer gets its remaining-time text.
            if (Active.ContainsKey(eventGen.EVENT_KEY)) Active[eventGen.EVENT_KEY].info.pointer.SetTitle(eventGen.TimeEvent.SecondsToEndString());
        }
    }
    void Save(int saveId)
    {
        foreach (var wreckGen in Awalible) {
            // A generator that is in Active under any key is saved. The others have their saved
            // data deleted.
            if (Active.ContainsValue(wreckGen)) {
                wreckGen.Save();
            }
            else {
                wreckGen.Delete();
            }
        }
    }
}
