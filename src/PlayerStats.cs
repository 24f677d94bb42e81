/*
 * Holds the player's survival stats (health, thirst, hunger, energy), drains and regenerates them
 * once per second while ticking is on, and broadcasts their fractions through static change
 * events. The first instance becomes the static Instance; one frame after start it raises
 * OnPlayerStart, resets stats on a new game and turns ticking on. It saves and loads the four
 * values plus a timestamp through SaveController and applies food eaten from the context menu.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using GALMEZA.Interfaces.Survival;
using GALMEZA.Game.SaveLoadModule;
using Game.DataBase;

public class PlayerStats : EnvironmentObject, IWater, IEat, ISaveObject
{
    /// <summary>
    /// Only the first Awake sets this; later instances leave it as it is and don't raise
    /// OnPlayerStart.
    /// </summary>
    public static PlayerStats Instance;
    public PlayerStaminaManager staminaManager;
    public bool IsInside;
    private float currentHealthRegen;

    /// <summary>
    /// Per-tick amounts added to each stat: hunger and thirst drain, while health and energy rise.
    /// </summary>
    private float baseHealthRegen = 0.3f;
    private float baseHungerDrain = -0.8333333f;
    private float baseThristDrain = -0.2777778f;
    private float baseEnergyRegen = 0.0055555557f;

    [SerializeField]
    GALMEZA.Reusable.RangedFloatValue _thirst = new GALMEZA.Reusable.RangedFloatValue(0, 1000, 1000);
    [SerializeField]
    GALMEZA.Reusable.RangedFloatValue _hunger = new GALMEZA.Reusable.RangedFloatValue(0, 1000, 3000);
    [SerializeField]
    GALMEZA.Reusable.RangedFloatValue _energy = new GALMEZA.Reusable.RangedFloatValue(0, 1000, 800);

    public GALMEZA.Reusable.RangedFloatValue Thirst { get => _thirst; set => _thirst = value; }
    public GALMEZA.Reusable.RangedFloatValue Hunger { get => _hunger; set => _hunger = value; }
    public GALMEZA.Reusable.RangedFloatValue Energy { get => _energy; set => _energy = value; }

    public bool IsStatsTick;
    public const string PLAYER_STAT_KEY = "PLAYER_";

    private bool _lastCriticalHealth;
    private bool _lastCriticalFood;
    private bool _lastCriticalWater;

    readonly string[] _coldMsgs =
{
         "I feel so cold!"
    };

    readonly string[] _hotMsgs =
    {
        "It's so hot!"
    };

    readonly string[] _eatMsgs =
    {
        "Im so hungry"
    };

    readonly string[] _waterMsgs =
    {
        "I need some water"
    };

    /// <summary>
    /// Starting at float.MinValue makes the first tick in Update run immediately.
    /// </summary>
    private float _tickTime = float.MinValue;
    private float _tickRate = 1.0f;

    public override bool IsHitable { get { return Health.CurrentValue > 0 && !IsInside; } }

    public void SetDefaultStats()
    {
        Health.SetValues(0, 600, 400);
        Energy = new GALMEZA.Reusable.RangedFloatValue(0, 100, 100);
        Thirst = new GALMEZA.Reusable.RangedFloatValue(0, 4000, 2000);
        Hunger = new GALMEZA.Reusable.RangedFloatValue(0, 1500, 800);
        UpdateBars();
    }

    public void SetStats(float percents)
    {
        // Each stat is only raised to the given fraction, never lowered. With 0.25, for example,
        // health at 0.1 goes to 0.25 while hunger at 0.6 stays; energy is left alone.
        if (Health.Percents < percents)
            Health.Percents = percents;

        if (Thirst.Percents < percents)
            Thirst.Percents = percents;

        if (Hunger.Percents < percents)
            Hunger.Percents = percents;

        UpdateBars();
    }

    public void SetMaxStats()
    {
        Health.SetCurrentToMax();
        Thirst.SetCurrentToMax();
        Hunger.SetCurrentToMax();
        UpdateBars();
    }

    void Awake()
    {
        if (!Instance)
            Instance = this;

        // Defaults are set here so that the stats hold values before OnEnable subscribes to
        // loading.
        SetDefaultStats();
    }

    public static event Action OnPlayerStart;
    public static void PlayerStart()
    {
        if(OnPlayerStart == null)
        {
            Debug.LogError("playerStart == null");
            return;
        }
        OnPlayerStart();
    }


    public static event Action OnPlayerUpdate;
    public static void PlayerUpdate()
    {
        if (OnPlayerUpdate == null)
            return;

        OnPlayerUpdate?.Invoke();
    }

    public override bool Destroy()
    {
        if (Health.CurrentValue <= 0)
            return true;

        return false;
    }

    void OnValidate()
    {
        UpdateBars();
    }

    void Update()
    {
        PlayerUpdate();

        if (staminaManager != null)
            staminaManager.UpdateStamina();

        // Stamina and OnPlayerUpdate run every frame, but stat changes wait for IsStatsTick and
        // run at most once per _tickRate seconds.
        if (!IsStatsTick)
            return;

        if (_tickTime + _tickRate > Time.time)
            return;

        _tickTime = Time.time;

        currentHealthRegen = baseHealthRegen;
        Hunger.CurrentValue += baseHungerDrain;
        Thirst.CurrentValue += baseThristDrain;
        Energy.CurrentValue += baseEnergyRegen;

        // Health regen is 0.3 normally. Critical hunger makes it min(0.3,0)-1 = -1; critical water
        // alone gives min(0.3-1,0.3) = -0.7; both together give min(-1-1,0.3) = -2.
        if (IsCriticalHunger())
        {
            TipsController.Instance.SetTip(_eatMsgs[0], false);
            currentHealthRegen = Mathf.Min(currentHealthRegen, 0);
            currentHealthRegen--;
        }
        if (IsCriticalWater())
        {
            TipsController.Instance.SetTip(_waterMsgs[0], false);
            currentHealthRegen = Mathf.Min(currentHealthRegen - 1, baseHealthRegen);
        }

        Health.CurrentValue += currentHealthRegen;

        UpdateBars();
    }

    IEnumerator Start()
    {
        // Waiting one frame gives other components time to subscribe to OnPlayerStart; only the
        // registered Instance raises it.
        yield return null;

        if (Instance == this)
            PlayerStart();

        if (GlobalGameManager.IsNewGame)
        {
            Instance.SetDefaultStats();
        }

        IsStatsTick = true;
    }

    public void LoadWaterValue(int waterLevel)
    {
        Thirst.CurrentValue = waterLevel;
    }

    public void OnEnable()
    {
        ContextMenuUIController.OnEat += Eat;
        SaveController.OnLoad += OnLoadHandler;
        SaveController.OnSave += OnSaveHandler;
    }

    public void OnDisable()
    {
        ContextMenuUIController.OnEat -= Eat;
        SaveController.OnLoad -= OnLoadHandler;
        SaveController.OnSave -= OnSaveHandler;
    }

    public void OnSaveHandler(int id)
    {
        Debug.Log("[PlayerStats] OnSaveHandler");
        SaveController.WriteKey<float>(PLAYER_STAT_KEY + "Health", Health.CurrentValue, id);
        SaveController.WriteKey<float>(PLAYER_STAT_KEY + "Eat", Hunger.CurrentValue, id);
        SaveController.WriteKey<float>(PLAYER_STAT_KEY + "Water", Thirst.CurrentValue, id);
        SaveController.WriteKey<float>(PLAYER_STAT_KEY + "Energy", Energy.CurrentValue, id);
        // OnLoadHandler uses this timestamp to work out the energy gained while offline.
        SaveController.WriteKey<DateTime>(PLAYER_STAT_KEY + "EnergyTime", TimeManager.CurrentDateTime, id);

    }

    public void OnLoadHandler(int id)
    {
        Health.CurrentValue = SaveController.GetKey<float>(PLAYER_STAT_KEY + "Health", id);
        Hunger.CurrentValue = SaveController.GetKey<float>(PLAYER_STAT_KEY + "Eat", id);
        Energy.CurrentValue = SaveController.GetKey<float>(PLAYER_STAT_KEY + "Energy", id);
        Thirst.CurrentValue = SaveController.GetKey<float>(PLAYER_STAT_KEY + "Water", id);

        var date = SaveController.GetKey<DateTime>(PLAYER_STAT_KEY + "EnergyTime", id);
        if (date != default(DateTime))
        {
            // Energy gains 1 per full 5 minutes since the saved timestamp, but only after more
            // than 5 minutes have passed. For example, 17 minutes (1020 s) adds 3.
            var deltaSecs = (TimeManager.CurrentDateTime - date).TotalSeconds;

            if (deltaSecs > 5 * 60)
            {
                Energy.CurrentValue += (int)(deltaSecs / (5 * 60));
            }
        }

        // Health of exactly 0 after loading is treated as an unusable save and replaced by the
        // defaults.
        if (Health.CurrentValue == 0)
        {
            //Hotfix for initial save file
            Debug.LogError("[PlayerStats] BROKEN SAVE FILE");
            SetDefaultStats();
        }
       
    }

    void Eat(InventoryRecord record)
    {
        // Looks up the food record by its inventory id; on a miss nothing is consumed.
        var food = DataBaseManager.BalanceDataBase.GetRecord<Food, UltimateData>(x => x.Id == record.Id);

        if (food == null)
        {
            Debug.LogError("Food is null.");
            return;
        }

        Hunger.CurrentValue += food.FoodRegen;
        Thirst.CurrentValue += food.WaterRegen;
        Health.CurrentValue += food.HealthRegen;
        Energy.CurrentValue += food.EnergyRegen;

        // One unit is used up after all four regen amounts have been added.
        record.Count--;
        GameSignals.Player?.Fire(EventConstants.Player.EAT, record.Id.ToString());
    }

    public static event Action<float, bool> OnHealthChange;
    public static event Action<float, bool> OnHungerChange;
    public static event Action<float, bool> OnThirstChange;
    public static event Action<float, bool> OnEnergyChange;
    public void UpdateUI()
    {
        UpdateBars();
    }

    void UpdateBars()
    {
        // Health and energy always pass true as the flag, while hunger and thirst pass whether
        // they are at or below 10% of their max.
        if (OnHealthChange != null)
            OnHealthChange(Health.Percents, true);

        if (OnHungerChange != null)
            OnHungerChange(Hunger.Percents, IsLowHunger());

        if (OnThirstChange != null)
            OnThirstChange(Thirst.Percents, IsLowWater());

        if (OnEnergyChange != null)
            OnEnergyChange(Energy.Percents, true);

    }

    public bool IsCriticalHealth()
    {
        // The analytics event fires only when health crosses the 20% line in either direction; the
        // return value compares the current value to 20% of max.
        if (_lastCriticalHealth != Health.Percents <= 0.2f)
        {
            _lastCriticalHealth = Health.Percents <= 0.2f;
            GoogleAnalyticsService.SendEvent("Player", "IsCriticalHealth", _lastCriticalHealth.ToString());
        }
        return Health.CurrentValue <= Health.MaxValue * 0.2f;
    }
    public bool IsCriticalHunger()
    {
        // Hunger counts as critical only at exactly 0; the cached flag is refreshed before it is
        // returned, with an analytics event on each change.
        if (_lastCriticalFood != (Hunger.CurrentValue == 0))
        {
            _lastCriticalFood = Hunger.CurrentValue == 0;
            GoogleAnalyticsService.SendEvent("Player", "IsCriticalFood", _lastCriticalFood.ToString());
        }

        return _lastCriticalFood;
    }

    public bool IsLowHunger()
    {
        return Hunger.CurrentValue <= Hunger.MaxValue * 0.1f;
    }
    public bool IsCriticalWater()
    {
        // The analytics event follows the exactly-zero state, while the return value is true at or
        // below 10% of max, the same test as IsLowWater.
        if (_lastCriticalWater != (Thirst.CurrentValue == 0))
        {
            _lastCriticalWater = Thirst.CurrentValue == 0;
            GoogleAnalyticsService.SendEvent("Player", "IsCriticalWater", _lastCriticalWater.ToString());
        }
        return Thirst.CurrentValue <= Thirst.MaxValue * 0.1f;
    }
    public bool IsLowWater()
    {
        return Thirst.CurrentValue <= Thirst.MaxValue * 0.1f;

    }

    public override float ReduceDamage(float damage, float armourPenetration)
    {
        // Damage reduction is worked out by the equipment manager.
        return PlayerEquipManager.Instance.ReduceDamage(damage, armourPenetration);
    }

    public override void GetDamage(float damage, float defensePenetration = -1, Transform sender = null, Vector3 hitPoint = default(Vector3), Collider hitCollider = null)
    {
        base.GetDamage(damage, defensePenetration, sender, hitPoint, hitCollider);
    }
}
