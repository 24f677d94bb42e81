/*
 * Lets the player tame, feed and persist an AI creature through the interaction system. Use checks
 * the health and leader conditions. To tame, it opens the farm inventory and sets the static
 * CurrentTame, which hooks Tame onto FarmUIController.OnItemMoved. Moving an item then tames the
 * creature and unhooks it. Tamed creatures spawn a status canvas whose bars Update refreshes while
 * hunger drains. State is saved and loaded as TamedAnimalState rows keyed by HandlerId through
 * SaveController events.
 */
using Game.DataBase;
using GALMEZA.Game;
using GALMEZA.Game.AI;
using GALMEZA.Game.Farm.UI;
using GALMEZA.Game.Interact;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Patterns;
using GALMEZA.Reusable;
using UnityEngine;

[RequireComponent(typeof(SmartAI))]
public class SmartAITame : InteractableBase
{
	[SerializeField]
	private InteractionIcon _icon;
	
	public SmartAI _entity;

	public static string SMART_AI_KEY = "SMART_AI";

	public const float TAMING_BAR_REDUCE_TIME_INTERVAL = 30f;

	public const float TAMING_BAR_REDUCE_PERCENT = 0.05f;

	public RangedFloatValue TameValue = new RangedFloatValue(0f, 100f, 100f);

	public RangedFloatValue Hunger = new RangedFloatValue(0f, 100f, 100f);

	/// <summary>
	/// This field is shared by every instance, so only one creature at a time waits for an
	/// inventory item move.
	/// </summary>
	private static SmartAITame _currentTame;

	public GameObject _TameCanvasGameObject;

	public SmartAITameUIController _tameUIController;

	public override float InteractTime => 1f;

	public override InteractionIcon Icon
	{
		get
		{
			return _icon;
		}
		set
		{
			_icon = value;
		}
	}

	public override IconPath IconName
	{
		get
		{
			return CurrentPath;
		}
	}

	/// <summary>
	/// When the component is reset in the editor, both ranges are rebuilt with a maximum of 100 and
	/// the entity is re-bound.
	/// </summary>
	private void Reset()
	{
		Init(GetComponent<SmartAI>(), 100f, 100f);
	}

	public void Call()
	{
	}

	/// <summary>
	/// The method builds new RangedFloatValue objects, so earlier references to TameValue or Hunger
	/// no longer follow this component.
	/// </summary>
	public void Init(SmartAI Entity, float MaxTame, float MaxHunger)
	{
		this.Entity = Entity;
		TameValue = new RangedFloatValue(0f, MaxTame, MaxTame);
		Hunger = new RangedFloatValue(0f, MaxHunger, MaxHunger);
	}

	/// <summary>
	/// The getter falls back to GetComponent when the field is unassigned. RequireComponent
	/// guarantees a SmartAI exists on the same object.
	/// </summary>
	public SmartAI Entity
	{
		get
		{
			if (_entity == null)
			{
				_entity = GetComponent<SmartAI>();
			}
			return _entity;
		}
		private set
		{
			_entity = value;
		}
	}

	public RangedFloatValue Health => Entity.Health;

	public static event System.Action<SmartAITame> OnTameThis;

	/// <summary>
	/// The setter moves the OnItemMoved subscription when the value changes. Setting A subscribes
	/// A.Tame. Setting B unsubscribes A and subscribes B. Setting B again changes nothing, so there
	/// is no double subscription. Setting null unsubscribes B.
	/// </summary>
	public static SmartAITame CurrentTame
	{
		get
		{
			return _currentTame;
		}
		set
		{
			if (value == null || value != _currentTame)
			{
				if (_currentTame != null)
				{
					FarmUIController.OnItemMoved -= _currentTame.Tame;
				}
			}
			if (value != null && value != _currentTame)
			{
				FarmUIController.OnItemMoved += value.Tame;
			}
			_currentTame = value;
		}
	}

	/// <summary>
	/// The player becomes the leader, which makes IsTamed true. Health is then refilled. Clearing
	/// CurrentTame last removes this handler, so later item moves do not tame the creature again.
	/// </summary>
	public void Tame()
	{
		Entity.Leader = PlayerAttack.Instance.transform;
		Entity.SmartAiTame.Init(Entity, 100f, 100f);
		Health.CurrentValue = Health.MaxValue;
		GoogleAnalyticsService.SendEvent("Game", "AnimalTamed", "0", 0);
		ShowTameCanvas();
		GameSignals.Player?.Fire(EventConstants.Player.TAME, Entity.SourceId.ToString());
		SmartAITame.OnTameThis?.Invoke(this);
		CurrentTame = null;
	}

	/// <summary>
	/// The canvas is spawned only while no UI controller is cached. It is moved into this
	/// creature's scene and parented with an identity local transform.
	/// </summary>
	private void ShowTameCanvas()
	{
		if (_tameUIController == null)
		{
			_TameCanvasGameObject = SmartPool.Instance.Spawn(Resources.Load<GameObject>("TameCanvas"));
			UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(_TameCanvasGameObject, gameObject.scene);
			_TameCanvasGameObject.transform.SetParent(transform);
			_TameCanvasGameObject.transform.localPosition = Vector3.zero;
			_TameCanvasGameObject.transform.localRotation = Quaternion.identity;
			_TameCanvasGameObject.transform.localScale = Vector3.one;
			_tameUIController = _TameCanvasGameObject.GetComponent<SmartAITameUIController>();
		}
	}

	public void OpenInventory()
	{
		// The method walks the UI controller hierarchy down to the farm tab. It then prepares that
		// tab with the "AnimalFeed" category and one slot.
		FarmUIController farmUIController = Game.UI.GameUIManager.Instance.SetActiveController<PlayerCanvasUIController>().SetActiveController<InventoryTabUIController>().SetActiveController<FarmUIController>();
		farmUIController.Initialize("AnimalFeed");
		farmUIController.SpawnSlot(true);
		CurrentTame = this;
	}

	/// <summary>
	/// The branches share CurrentPath's priority: taming is checked before feeding. A fed creature
	/// gains 20 health and 20 hunger.
	/// </summary>
	public override void Use()
	{
		if (DataBaseManager.GameDataBase.GetRecord<InventoryRecord>((InventoryRecord x) => DataBaseManager.IdToType(x.Id) == ItemTypes.Feed) != null)
		{
		}
		if (Entity == null)
		{
			Entity = GetComponent<SmartAI>();
		}
		Entity.TargetObject = null;
		if (TameEnabled)
		{
			Debug.Log("TameEnabled");
			OpenInventory();
			// OpenInventory has already set this value, so the setter sees no change and adds no
			// second subscription.
			CurrentTame = this;
		}
		else if (FeedEnabled)
		{
			GoogleAnalyticsService.SendEvent("Game", "AnimalFeed", "0", 0);
			GameSignals.Player?.Fire(EventConstants.Player.FEED, Entity.SourceId.ToString());
			Health.CurrentValue += 20f;
			Hunger.CurrentValue += 20f;
		}
		else if (DropEnabled)
		{
			Debug.Log("DropEnabled");
			GetComponent<GameItems.DropBase>();
		}
	}

	private IconPath CurrentPath
	{
		get
		{
			if (TameEnabled)
			{
				return IconPath.CollarIcon;
			}
			if (FeedEnabled)
			{
				return IconPath.FeedIcon;
			}
			return IconPath.TakeIcon;
		}
	}

	/// <summary>
	/// A creature counts as tamed only while its leader is the player's transform.
	/// </summary>
	public bool IsTamed => Entity.Leader == PlayerAttack.Instance.transform;

	public bool IsDead => Health.Percents <= 0f;

	/// <summary>
	/// A creature can be tamed when it is alive, its health Percents is below 0.1, and it does not
	/// follow the player.
	/// </summary>
	public bool TameEnabled => Entity && !IsDead && Health.Percents < 0.1f && !IsTamed;

	/// <summary>
	/// A tamed creature can be fed either when it is alive with health Percents below 0.2, or
	/// whenever hunger Percents is below 0.8. The hunger condition does not check IsDead.
	/// </summary>
	public bool FeedEnabled => IsTamed && ((!IsDead && Health.Percents < 0.2f) || Hunger.Percents < 0.8f);

	public bool DropEnabled => false;

	public override bool CanInteract => TameEnabled || FeedEnabled || DropEnabled;

	/// <summary>
	/// The layer is set on the whole hierarchy so colliders on child objects also count as
	/// interactable. The save and load subscriptions are paired with the removals in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		Base.SetLayerRecursive(gameObject, (int)Layers.PhysicLayers.Interactable);
		SaveController.OnSave += Save;
		SaveController.OnLoad += Load;
	}

	/// <summary>
	/// Saved state is loaded only when continuing a game. A new game keeps the prefab defaults.
	/// </summary>
	private void Start()
	{
		if (!GlobalGameManager.IsNewGame) Load(SaveController.GlobalSaveId);
	}

	private void OnDisable()
	{
		SaveController.OnSave -= Save;
		SaveController.OnLoad -= Load;
	}

	/// <summary>
	/// Only tamed creatures are written. Any cached row with the same HandlerId is removed first,
	/// so the table keeps one row per creature.
	/// </summary>
	private void Save(int saveId)
	{
		if (!IsTamed)
		{
			return;
		}
		TamedAnimalState row = new TamedAnimalState(this);
		var table = DataBaseManager.GameDataBase.GetCachedTableOrCreate<TamedAnimalState>();
		table.RemoveAll(x => x.HandlerId == row.HandlerId);
		table.Add(row);
		DataBaseManager.GameDataBase.Write(new[] { row });
	}

	/// <summary>
	/// Finding a row means the creature was tamed. Before the row's values are applied, the leader
	/// is restored and the canvas is spawned.
	/// </summary>
	private void Load(int saveId)
	{
		TamedAnimalState row = DataBaseManager.GameDataBase.GetRecord<TamedAnimalState>(x => x.HandlerId == Entity.InstanceSave.HandlerId);
		if (row != null)
		{
			Entity.Leader = PlayerAttack.Instance.transform;
			ShowTameCanvas();
			row.SetSnapshot(this);
		}
	}

	/// <summary>
	/// The status canvas exists only after taming or loading, so untamed creatures skip this
	/// update. Hunger drains by unscaledDeltaTime / 6, which is 10 units per real-time minute
	/// whatever Time.timeScale is.
	/// </summary>
	private void Update()
	{
		if (!_tameUIController)
		{
			return;
		}

		if (!TameEnabled)
		{
			Hunger.CurrentValue -= Time.unscaledDeltaTime / 6f;
		}

		_tameUIController.SetHealth(Health.Percents);
		_tameUIController.SetHunger(Hunger.Percents);
	}

	/// <summary>
	/// The parameterless constructor lets the database create empty rows. The other constructor
	/// captures the entity state, the current hunger and the GameObject name.
	/// </summary>
	public class TamedAnimalState : SmartAISaveData
	{
		public float BeastHungerLevel { get; set; }

		public string PrefabName { get; set; }

		public TamedAnimalState()
		{
		}

		public TamedAnimalState(SmartAITame tame) : base(tame.Entity)
		{
			BeastHungerLevel = tame.Hunger.CurrentValue;
			PrefabName = tame.gameObject.name;
		}

		/// <summary>
		/// The entity snapshot is applied through the base class before hunger is restored.
		/// </summary>
		public void SetSnapshot(SmartAITame animalToTame)
		{
			SetSnapshot(animalToTame.Entity);
			animalToTame.Hunger.CurrentValue = BeastHungerLevel;
		}
	}
}
