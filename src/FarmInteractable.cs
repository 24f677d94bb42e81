/*
 * Turns a plot into a timed crop. Using it opens the farm inventory initialized with "Seeds" and
 * makes this plot the static ActiveFarm, whose InitializeFarm then handles
 * FarmUIController.OnItemMoved. That starts a one-hour timer saved under FARM_KEY plus the
 * InstanceSave handler id and shows a pooled world-space canvas, which UpdateProgress refreshes on
 * each PlayerStats.OnPlayerUpdate. When the time has passed, the DropBase is made pickable.
 * Initialize restores the canvas for a timer already in the save.
 */
using Game.DataBase;using Game.UI;using GALMEZA.Game.Farm.UI;using GameItems;using GALMEZA.Game.Interact;using GALMEZA.Game.Person;using GALMEZA.Game.SaveLoadModule;using GALMEZA.Patterns;using System;using UnityEngine;

public class FarmInteractable : InteractableBase
{
    public DropBase _dropBase;

    public override IconPath IconName {get{return IconPath.Plant;}}
    /// <summary>
    /// Interaction is offered while the plot is active in the hierarchy and its crop is not yet
    /// pickable.
    /// </summary>
    public override bool CanInteract { get { return gameObject.activeInHierarchy && !DropBase.IsPickupAble; }}
    public override float InteractTime { get{return 0.25f;} }
    public override void Use()
    {
        OpenInventory();
    }

    #region DropBase
    /// <summary>
    /// Never returns null: a missing DropBase is looked up, then added.
    /// </summary>
    public DropBase DropBase
    {
        get
        {
            if (_dropBase == null)
            {
                _dropBase = GetComponent<DropBase>();
            }

            if (_dropBase == null)
            {
                _dropBase = gameObject.AddComponent<DropBase>();
            }
            return _dropBase;
        }
    }
    #endregion

    public void OpenInventory()
    {
        var controller = GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<InventoryTabUIController>().SetActiveController<FarmUIController>();
        controller.Initialize("Seeds");
		controller.SpawnSlot(!IsGrowing);
        ActiveFarm = this;
    }

    public static FarmInteractable _activeFarm;

    /// <summary>
    /// Assigning a different farm, or null, unsubscribes the previous farm's InitializeFarm. A
    /// different non-null farm is then subscribed, while reassigning the same farm changes nothing.
    /// Example: with A active, setting B turns A off and B on; setting null then turns B off.
    /// </summary>
    public static FarmInteractable ActiveFarm
    {
        get{return _activeFarm;}
        set
        {
            if (value == null || value != _activeFarm)
            {
                if (_activeFarm != null)
                {
                    Debug.Log("Farm Unscribe");
                    FarmUIController.OnItemMoved -= _activeFarm.InitializeFarm;
                }
            }
            if (value != null && value != _activeFarm)
            {
                Debug.Log("Farm Subscribe");
                FarmUIController.OnItemMoved += value.InitializeFarm;
            }
            _activeFarm = value;
        }
    }

    /// <summary>
    /// Works on ActiveFarm, the farm the setter subscribed; the canvas is prepared before SetTime
    /// writes the deadline.
    /// </summary>
    public void InitializeFarm()
    {
        Debug.Log("InitializeFarm");
        ActiveFarm.InitializePlant();
        ActiveFarm.SetTime();
    }

    public void OnEnable()
    {
        Base.SetLayer(gameObject, (int)Layers.PhysicLayers.Interactable);
    }

    public GameObject worldTimeCanvas;
    [SerializeField] SimpleWorldCanvas _canvas;

    public const string FARM_KEY = "FARMING_TIME";
    public DateTime _growTime;

    [SerializeField]
    InstanceSave _instanceSave;

    public override void Initialize()
    {
        base.Initialize();
        CheckSavedData();
    }

    public override void OnStateEnter()
    {
        // Cleanup needs DontDestroyOnUse set and IsPickupAble cleared. UpdateProgress sets both to
        // true on ripening, so a ripe crop that has not been collected is not deleted here.
        if(DropBase.DontDestroyOnUse && !DropBase.IsPickupAble)
        {
            GoogleAnalyticsService.SendEvent("Farm", "Pickuped");
            Delete();
        }
    }

    public void OnDisable()
    {
        PlayerStats.OnPlayerUpdate -= UpdateProgress;
    }

    public void SetTime()
    {
        // The deadline is TimeManager's current time plus one hour, the same 3600 seconds
        // UpdateProgress divides by.
        GrowTime = TimeManager.CurrentDateTime.AddHours(1);
    }

    public void CheckSavedData()
    {
        if (InstanceSave && IsGrowing)
        {
            InitializePlant();
        }
    }

    public void InitializePlant()
    {
        if (_canvas == null)
        {
            var canvasGO = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(worldTimeCanvas, transform.position, Quaternion.identity);
            canvasGO.transform.SetParent(transform);
            _canvas = canvasGO.GetComponent<SimpleWorldCanvas>();
            _canvas.Init(Camera.main);
        }

        // Removing before adding keeps a single subscription when this runs repeatedly, as from
        // both CheckSavedData and InitializeFarm.
        PlayerStats.OnPlayerUpdate -= UpdateProgress;
        PlayerStats.OnPlayerUpdate += UpdateProgress;
        GoogleAnalyticsService.SendEvent("Farm", "Initialize");
        _canvas.gameObject.SetActive(true);
    }

    public void UpdateProgress()
    {
        var leftTime = GrowTime - TimeManager.CurrentDateTime;
        if (leftTime.TotalSeconds > 0)
        {
            // TimeSpan text such as 00:42:10.5000000 loses its fractional seconds at the '.'
            // split.
            _canvas.SetText(leftTime.ToString().Split('.')[0]);
            // Fill is the elapsed share of one hour: 2700 seconds left gives 1 - 0.75 = 0.25.
            _canvas.SetFill(1 - (float)leftTime.TotalSeconds/3600);
        }
        else
        {
            PlayerStats.OnPlayerUpdate -= UpdateProgress;
            // Once time is up, the handler detaches itself and the drop becomes pickable and is
            // kept on use.
            DropBase.Initialize(string.Empty, true, (SourceBalance)null, (SourceDrop[])null);
            DropBase.DontDestroyOnUse = true;
            DropBase.IsPickupAble = true;
        }
    }

    public DateTime GrowTime
    {
        get
        {
            // default(DateTime) marks the cache as not loaded, so the first read parses the string
            // the setter saved.
            if (_growTime == default(DateTime))
            {
                _growTime = DateTime.Parse(SaveController.GetKey<string>(FARM_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId));
            }
            return _growTime;
        }
        set
        {
            _growTime = value;
            SaveController.WriteKey(FARM_KEY + InstanceSave.HandlerId, value.ToString(), SaveController.GlobalSaveId);
        }
    }

    public bool IsGrowing 
    {
        // A saved key, not the time value, decides this, so a finished crop still counts as
        // growing until Delete removes the key.
        get{return SaveController.HasKey(FARM_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId);}
    }

    void Delete()
    {
        if (_canvas)
        {
            _canvas.gameObject.SetActive(false);
        }
        SaveController.DeleteKey(FARM_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId);
    }

    /// <summary>
    /// Found or added on demand; its HandlerId keeps each plot's save key distinct.
    /// </summary>
    public InstanceSave InstanceSave
    {
        get
        {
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
