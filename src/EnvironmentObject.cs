/*
 * Models a damageable world resource whose health, defence, drop period and respawn time come from
 * a balance record matched by the object's name. GetDamage reduces incoming damage by defence,
 * adds it to the drop total and plays a sound. When health runs out, it calls the effector and
 * then Destroy, which notifies listeners, saves respawn state and returns the object to the pool.
 */
using Game.DataBase;

using UnityEngine;
using System;
using System.Linq;

using GameItems;

using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable;

using Random = UnityEngine.Random;
using GALMEZA.Reusable.Scriptable;
using GALMEZA.Interfaces.Survival;

[Serializable]
public class EnvironmentObject : MonoBehaviour, IEnviromentObject, IHealth
{
	private Collider _rigidCollider;

	public Collider RigidCollider
	{
		get
		{
			if (!_rigidCollider)
			{
				// Caches the first non-trigger collider among the children, inactive ones
				// included, and stays null if every collider is a trigger.
				_rigidCollider = GetComponentsInChildren<Collider>(true).FirstOrDefault(x => !x.isTrigger);
			}
			
			return _rigidCollider;
		}
	}

	public SourceBalance _balance;

	[Tooltip("Drop")] 
	public int SourceId;
	
	public string SourceName;
	
	public string DisplayName;
	
	[SerializeField]
	private DropBase _drop;

	protected float _summaryDamage;
	
	[SerializeField]
	private BaseEffector _effector;

	[Header("Get Damage")]
	[SerializeField]
	private SimpleAudioEvent _audioEvent;

	[SerializeField]
	protected AudioSource _audioSource;
	
	/// <summary>
	/// The static handler is shared by all instances, while the local one belongs to this object;
	/// Destroy invokes both.
	/// </summary>
	public static Action<GameObject> OnDestroyHandler = null;
	public Action OnDestroyHandlerLocal = null;

	[Header("Respawn")] 
	private RespawnModule _respawnModule;

	[SerializeField]
	protected RangedFloatValue _health = new RangedFloatValue(0, 100, 100);
	
	public RangedFloatValue Health
	{
		get => _health;
		set => _health = value;
	}

	public SourceBalance Balance
	{
		get => _balance;
		private set => _balance = value;
	}

	public virtual bool IsHitable
	{
		get => Health.CurrentValue > 0;
		private set { }
	}

	private void Reset()
	{
		Init();
		RespawnModule.InitializeRespawn();
	}

	/// <summary>
	/// Balance data is read before saved respawn state loads, so the respawn time is already set
	/// when loading runs.
	/// </summary>
	public virtual void Start()
	{
		Init();
		RespawnModule.Load(SaveController.GlobalSaveId);
	}

	
	public EnvironmentObject() { }

	public EnvironmentObject(BaseEffector effector)
	{
		_effector = effector;
	}
	
	[ContextMenu(nameof(InitBalance))]
	public void InitBalance()
	{
		_drop = null;

		// SourceName is the name's text before the first space and then before any '(', so "Rock
		// (3)" and "Rock(3)" both give "Rock".
		var words = name.Split(' ');
		var firstWordParts = words[0].Split('(');

		SourceName = firstWordParts[0];

		var source = DataBaseManager.BalanceDataBase.GetRecord<SourceBalance>(x => x.SourceName == SourceName);
		if (source != null)
		{
			Health.SetValues(0, source.MaxHealth, source.MaxHealth);
			Balance = source;
		}
		else
		{
			Debug.LogError("Data not found" + SourceName);
		}
	}

	[ContextMenu("Init + Respawn")]
	public void Init()
	{
		_drop = null;

		var words = name.Split(' ');
		var firstWordParts = words[0].Split('(');

		SourceName = firstWordParts[0];

		var source = DataBaseManager.BalanceDataBase.GetRecord<SourceBalance>(x => x.SourceName == SourceName);

		if (source != null)
		{
			Health.SetValues(0, source.MaxHealth, source.MaxHealth);
			Balance = source;
			RespawnModule.RespawnTime = source.RespawnTime;
		}
		else
		{
			Debug.LogError($"[EnvironmentObject] Not found: {SourceName}");
		}

		RespawnModule.InitializeRespawn();

		// If health is already zero, the drop is prepared with the balance record, which is null
		// when the lookup failed.
		if (!IsHitable)
		{
			Drop.Initialize(SourceName,true,source);
		}
	}

	[ContextMenu("Init Drop")]
	public void InitDrop()
	{
		Drop.Initialize(SourceName, true);
	}

	void SetParent()
	{
		// Casts down from 100 units above, and each hit with a MeshCollider becomes the parent in
		// turn, so the last one in the returned array wins.
		var ray = new Ray(transform.position + Vector3.up * 100,Vector3.down);
		var hits = Physics.RaycastAll(ray);
		
		foreach (var hit in hits)
		{
			var meshCollider = hit.transform.GetComponent<MeshCollider>();
			if (meshCollider)
			{
				transform.SetParent(hit.transform);
			}
		}
	}

	public virtual float ReduceDamage(float damage, float armourPenetration)
	{
		// A value of -1 means full damage and 0 means none. Otherwise, with penetration 5, Defence
		// 10, damage 20 and absorption 3, the result is 0.5*20-3 = 7, clamped to between 0 and the
		// damage.
		if (armourPenetration == -1)
		{
			return damage;
		}
		else if(armourPenetration == 0)
		{
			return 0;
		}
		else
		{
			Debug.Log("Reduce factor: " + armourPenetration / Balance.Defence);
			return Mathf.Clamp(Mathf.Clamp01(armourPenetration / Balance.Defence) * damage - Balance.DamageAbsorption, 0, damage);
		}
	}
	public DropBase Drop
	{
		get
		{
			if (_drop != null)
			{
				return _drop;
			}
			
			_drop = GetComponent<DropBase>();
			if (!_drop)
			{
				_drop = gameObject.AddComponent<DropBase>();
			}
			
			_drop.Initialize();

			if (_drop.items == null)
			{
				Debug.Log("Drop Not Found");
			}

			return _drop;
		}
	}

	public void CheckForDrop(Transform sender, float damage,Vector3 hitPoint)
	{
		if (SourceName == string.Empty)
		{
			return;
		}
		// Damage accumulates across hits. With DropPeriod 25, a 30-point hit drops once and keeps
		// 5, and at most one drop happens per call.
		_summaryDamage += damage;
		if (_summaryDamage < Balance.DropPeriod)
		{
			return;
		}
		// No drop is made without a sender or when DropPeriod equals max health, but the period is
		// still deducted.
		if (sender && Balance.DropPeriod != Health.MaxValue)
		{
			Drop.GetDrop(hitPoint);
		}
		_summaryDamage -= Balance.DropPeriod;
	}

	public virtual void GetDamage(float damage, float defensePenetration = -1, Transform sender = null, Vector3 hitPoint = default, Collider hitCollider = default)
	{
		if (!IsHitable)
		{
			return;
		}

		// The drop check and the zero-damage tip both use the reduced damage.
		damage = ReduceDamage(damage, defensePenetration);
		
		Debug.Log(name + " Get Damage " + damage);
		
		if (sender)
		{
			CheckForDrop(sender, damage,hitPoint);

			if (damage == 0)
			{
				SingletonMonoBehaviour<TipsController>.Instance.SetTip("Oh. I cant damage it with this weapon.", false);
			}
		}
		if (_audioEvent)
		{
			_audioEvent.Play(AudioSource);
		}

		Health.CurrentValue -= damage;
		
		if (Health.CurrentValue > 0)
		{
			return;
		}

		IsHitable = false;
		if (_effector)
		{
			_effector.ApplyEffector(Health.Percents);
		}

		Destroy();
	}

	public BaseEffector Effector
	{
		get
		{
			if (_effector == null)
			{
				_effector = GetComponent<BaseEffector>();
			}

			return _effector;
		}
	}

	public AudioSource AudioSource
	{
		get
		{
			if (_audioSource == null)
			{
				
				_audioSource = GetComponent<AudioSource>();
				
			}

			if (_audioSource == null)
			{
			
				_audioSource = gameObject.AddComponent<AudioSource>();
				
			}

			return _audioSource;
		}
	}

	public virtual bool Destroy()
	{
		// Listeners run before respawn state is saved and the object is despawned.
		if (OnDestroyHandler != null)
		{
			OnDestroyHandler(gameObject);
		}

		if (OnDestroyHandlerLocal != null)
		{
			OnDestroyHandlerLocal();
		}
		
		RespawnModule.Save(SaveController.GlobalSaveId);
		
		GoogleAnalyticsService.SendEvent("Game", "EnvironmentDestroy", SourceName, 1);

		SmartPool.Instance.Despawn(gameObject);
	
		return false;
	}

	RespawnModule RespawnModule
	{
		get
		{
			if (_respawnModule == null)
			{
				_respawnModule = GetComponent<RespawnModule>();
			}

			if (_respawnModule == null)
			{
				_respawnModule = gameObject.AddComponent<RespawnModule>();
			}

			return _respawnModule;
		}
	}
}
