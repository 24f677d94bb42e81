/*
 * Describes a crafting workbench the player can use. Each serialized WorkbenchState pairs a
 * workbench type with a level, and on Start every pair is announced on the craft signal. Using the
 * bench loads its crafting data once, keyed by its InstanceSave handler id, and then raises
 * OnSetActive with this bench.
 */
using UnityEngine;
using System;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Game.Interact;
using GALMEZA.Patterns;

[Serializable]
public class WorkbenchState
{
    [SerializeField]
    private int _level;
    [SerializeField]
    private GameItems.Workbench _type;
    public WorkbenchState(int level, GameItems.Workbench wbType)
    {
        _level = level;
        _type = wbType;
    }
    
    public int Level { get => _level; set => _level = value; }
    public GameItems.Workbench Type { get => _type; set => _type = value; }
}

public class GameWorkbench : InteractableBase
{
    [System.NonSerialized]
    public CraftManager.CraftingData WorkbenchData;
    [SerializeField]
    private WorkbenchState[] _wbStates;
    public InstanceSave _instanceSave;
    
    public WorkbenchState[] WbStates { get => _wbStates; set => _wbStates = value; }

    public override float InteractTime => 1;

    public override bool CanInteract => enabled && gameObject.activeInHierarchy;

    public override InteractionIcon Icon { get; set; }
    public override IconPath IconName => IconPath.WorkbenchIcon;

    // Use this for initialization
    void Start()
    {
        gameObject.SetLayer((int)Layers.PhysicLayers.Interactable);
        // The payload is the type value and the level joined by '|'; for example, type 2 at level
        // 3 gives "2|3".
        foreach (var state in _wbStates) GameSignals.Craft?.Fire(EventConstants.Craft.ADD_WORKBENCH, (int)state.Type + "|" + state.Level, string.Empty);
    }


    public static event Action<GameWorkbench> OnSetActive;

    public override void Use()
    {
        // Data loads only on first use and is kept afterwards; NonSerialized keeps it out of
        // Unity's serialized state.
        if (WorkbenchData == null)
            OnSetHandler();
        if (OnSetActive != null)
            OnSetActive(this);
    }

    public void OnSetHandler()
    {
        WorkbenchData = Singleton<CraftManager>.Instance.LoadData(CraftManager.SAVE_DATA_KEY + InstanceSave.HandlerId);
    }

    public InstanceSave InstanceSave
    {
        get
        {
            // Prefers the assigned field, then an existing component, and adds a new one as a last
            // resort, so a component is always returned.
            if (_instanceSave == null)
            {
                _instanceSave = GetComponent<InstanceSave>();
            }
            if (_instanceSave == null)
            {
                _instanceSave = gameObject.AddComponent<InstanceSave>();
            }

            return _instanceSave;
        }
    }
}
