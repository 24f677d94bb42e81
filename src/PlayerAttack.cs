/*
 * Turns clicks and per-frame player updates into weapon attacks. OnClick and the auto-attack path
 * in GetCrossHair both call Attack, which starts SetAction only when the animator's AttackProgress
 * is zero and neither coroutine handle is set. SetAction picks the AttackWeapon component whose
 * Type matches the equipped weapon's AttackType and runs UltimateAttack, which steps that
 * component through begin, peak and end phases timed by the animator. The _setAction and _attack
 * handles serve as a busy lock: SetWeapon stops them and OnDisable clears them. Targets are found
 * by sphere-casting along the crosshair's attack ray out to the weapon's AttackRange, skipping the
 * player's own hierarchy.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

using GALMEZA.Game;
using GALMEZA.Game.Person;
using GALMEZA.Patterns;

using Game.DataBase;
using GALMEZA.Reusable;
using GameItems;

[RequireComponent(typeof(AudioSource))]
public class PlayerAttack : AutoSingletonMonoBehaviour<PlayerAttack>
{
	public Animator Animator
	{
		get
		{
			// Uses the serialized animator if set, otherwise one on this object, otherwise the
			// first found in children; once found, it is kept in _animator so later reads skip the
			// lookups.
			return _animator ?? (_animator = GetComponent<Animator>() ?? GetComponentInChildren<Animator>());
		}
	}
	public static event System.Action OnAttack;

	[SerializeField] Animator _animator;

	CharacterController _collider;
	CharacterController _Collider
	{
		get { return _collider ?? (_collider = GetComponentInParent<CharacterController>()); }
		set { _collider = value; }
	}

	/// <summary>
	/// Added to the equipped weapon's Damage whenever an attack lands, so a weapon with Damage 10
	/// and BaseDamage 2 deals 12.
	/// </summary>
	public float BaseDamage;
	public Weapon EquipedWeapon;
	/// <summary>
	/// Inventory record matching the equipped weapon's Id; it is passed to Disdurable after an
	/// attack completes.
	/// </summary>
	public InventoryRecord EquipedWeaponDurability;

	#region Auto Attack
	/// <summary>
	/// Static, so the flag is shared by every PlayerAttack and survives a new weapon being
	/// equipped.
	/// </summary>
	static bool _autoAttack;
	public static event System.Action<bool> OnAutoAttackChange;
	public static bool AutoAttack
	{
		get { return _autoAttack; }
		set
		{
			// The change event fires only on a real change, so setting true twice notifies
			// listeners once.
			if (_autoAttack != value)
			{
				_autoAttack = value;
				if (OnAutoAttackChange != null)
					OnAutoAttackChange(_autoAttack);
			}
		}
	}
	#endregion

	void OnEnable()
	{
		UserControl.OnClicked += OnClick;
		PlayerEquipManager.OnWeaponEquiped += SetWeapon;
		PlayerStats.OnPlayerUpdate += PlayerUpdate;
	}

	void OnDisable()
	{
		UserControl.OnClicked -= OnClick;
		PlayerEquipManager.OnWeaponEquiped -= SetWeapon;
		PlayerStats.OnPlayerUpdate -= PlayerUpdate;
		// Dropping the handles lets Attack's busy check pass again when the component is
		// re-enabled.
		Clear();
	}

	public void SetWeapon(Weapon weapon)
	{
		EquipedWeapon = weapon;
		// A null weapon clears the record; otherwise the first InventoryRecord whose Id equals the
		// weapon's Id is used.
		EquipedWeaponDurability = weapon == null ? null : DataBaseManager.GameDataBase.GetRecord<InventoryRecord, InventoryRecord>(x => x.Id == weapon.Id);
		
		// Stopping both coroutines ends any attack still running for the previous weapon, so the
		// next Attack starts from a free state.
		if (_setAction != null)
		{
			StopCoroutine(_setAction);
			_setAction = null;
		}

		if (_attack != null)
		{
			StopCoroutine(_attack);
			_attack = null;
		}
	}
	/// <summary>
	/// Casts a sphere of radius raduis on all layers (~0) up to the weapon's AttackRange and
	/// returns the nearest hit carrying a T. For example, if hits at 3 and 1.5 units both carry a
	/// T, the 1.5 one and its RaycastHit are returned. With no weapon or no match it returns null
	/// and an empty hit.
	/// </summary>
	public T GetHittedAll<T>(Ray ray, out RaycastHit hit, float raduis = 0.2f, QueryTriggerInteraction qi = QueryTriggerInteraction.Ignore) where T : MonoBehaviour
	{
		T result = null;
		hit = new RaycastHit();

		if (EquipedWeapon == null)
			return null;

		foreach (var h in Physics.SphereCastAll(ray, raduis, EquipedWeapon.AttackRange, ~0, qi))
		{
			// Colliders sharing the player's root transform are skipped so the player never
			// targets itself.
			if (h.transform.root == transform.root)
				continue;

			T target = h.collider.GetComponentInParent<T>();

			// Only when the parent search gives back no reference at all is the collider's own
			// object checked.
			if (ReferenceEquals(target, null))
				target = h.collider.GetComponent<T>();

			// The first match is always taken; later ones replace it only when strictly closer, so
			// ties keep the earlier hit.
			if (target == null || (result != null && h.distance >= hit.distance))
				continue;

			hit = h;
			result = target;
		}

		return result;
	}
	/// <summary>
	/// Unlike GetHittedAll, only the first surface the sphere touches counts: if it belongs to the
	/// player or carries no T, null is returned even when a valid target lies behind it.
	/// </summary>
	public T GetHitted<T>(Ray ray, out RaycastHit hit, float raduis = 0.2f, QueryTriggerInteraction qi = QueryTriggerInteraction.Ignore) where T : MonoBehaviour
	{
		T result = null;
		hit = new RaycastHit();
		if (EquipedWeapon == null)
			return null;

		if (Physics.SphereCast(ray, raduis, out hit, EquipedWeapon.AttackRange, ~0, qi))
		{
			if (hit.transform.root == transform.root)
				return null;

			T target = hit.collider.GetComponentInParent<T>();

			if (ReferenceEquals(target, null))
				target = hit.collider.GetComponent<T>();

			if (target == null)
				return null;

			result = target;
		}

		return result;
	}

	/// <summary>
	/// Looks at the first equipped item in the Supply slot and returns it only when its AttackType
	/// matches the weapon's and its record has both Count and EquipedCount above zero. With no
	/// supply equipped, FirstOrDefault yields a pair with a null key, so null is returned.
	/// </summary>
	public Supply GetSupply(Weapon weapon)
	{
		var items = PlayerEquipManager.Instance.EquipedItems;
		var supplyPair = items.FirstOrDefault(x => 
		       x.Key.EquipReference == EquipReference.Supply);

		var inventoryRecord = supplyPair.Value;
		var supplyKey =supplyPair.Key as Supply;

		if (supplyKey != null && 
			supplyKey.AttackType == weapon.AttackType
			&& inventoryRecord != null 
			&& inventoryRecord.Count > 0
			&& inventoryRecord.EquipedCount > 0)
		{
			return supplyKey;
		}
		else
		{
			return null;
		}
		
	}

	#region Attack
	/// <summary>
	/// Runs only from a fully reset animation: raises IsAttack, waits until the swing reaches half
	/// progress, then strikes the nearest EnvironmentObject within a 0.3 radius. Durability is
	/// reduced only when something was hit, since a miss leaves the coroutine first.
	/// </summary>
	IEnumerator MeleeAttack()
	{
		if (!(Animator.GetFloat("AttackProgress") <= 0))
			yield break;

		Animator.SetBool("IsAttack", true);

		while (Animator.GetFloat("AttackProgress") < 0.5f)
			yield return null;

		Animator.SetBool("IsAttack", false);

		RaycastHit hit;
		var eo = GetHittedAll<EnvironmentObject>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 0.3f);

		if (!eo)
			yield break;

		eo.GetDamage(EquipedWeapon.Damage + BaseDamage, EquipedWeapon.DefensePenetration, transform, hit.point, hit.collider);
		if (eo.Effector)
			eo.Effector.SpawnParticles(hit);
		SingletonMonoBehaviour<TargetInfoUIController>.Instance.SetInto(eo.Health.Percents, eo.DisplayName);

		SingletonMonoBehaviour<PlayerEquipManager>.Instance.Disdurable(EquipedWeaponDurability, EquipedWeapon);
	}

	/// <summary>
	/// Shot sequence timed by AttackProgress: wait for the draw to reach 1, hold while the screen
	/// is still touched, release, then fire the weapon's Flicker effect once progress drops below
	/// 0.9. Supply checks here only show tips. Damage is dealt from a fresh cast made after
	/// progress falls below 0.5 and one more frame, so the target is the one under the crosshair at
	/// release time.
	/// </summary>
	IEnumerator ShootOneHand()
    {
		Debug.Log ("[ShootOneHand]" );

        RaycastHit hit;
        EnvironmentObject eo = GetHittedAll<EnvironmentObject>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 1f, QueryTriggerInteraction.Ignore);

		if (!(Animator.GetFloat("AttackProgress") <= 0))
			yield break;

		Animator.SetBool("IsAttack", true);
	

		var supplyPair = PlayerEquipManager.Instance.EquipedItems.FirstOrDefault(x => x.Key.EquipReference == GameItems.EquipReference.Supply);
		var inventoryRecord = supplyPair.Value;
		var supplyKey = supplyPair.Key as Supply;

		GameObject arrow = null;
		if (supplyKey != null && supplyKey.AttackType == EquipedWeapon.AttackType)
		{
			if (inventoryRecord != null)
			{
				if (inventoryRecord.Count > 0)
				{
					if (inventoryRecord.EquipedCount > 0)
					{
					}
				}
				else
				{
					SingletonMonoBehaviour<TipsController>.Instance.SetTip("Not Enought Arrows.", false);
				}
			}
		}
		else
		{
				SingletonMonoBehaviour<TipsController>.Instance.SetTip("Wrong Supply Equiped.", false);
		}

		                   
		while (Animator.GetFloat("AttackProgress") < 1f)
			yield return null;

		// Holding the touch keeps the shot drawn; IsAttack is lowered only after the finger lifts.
		while(CnControls.CnInputManager.GetButton("Screen Touch"))
		{
			yield return null;
		}
			
		Animator.SetBool("IsAttack", false );

		while (Animator.GetFloat("AttackProgress") > 0.9f)
			yield return null;


        var shootEffect = PlayerEquipManager.Instance.EquipVisualManager._weaponEquiped.GetComponent<ShootingWeapon>();
        if (shootEffect)
        StartCoroutine(shootEffect.Flicker());

        while (Animator.GetFloat("AttackProgress") > 0.5f)
			yield return null;
		
		
        yield return null;
		
		eo = GetHittedAll<EnvironmentObject>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 1f, QueryTriggerInteraction.Ignore);

		if (eo)
		{
			eo.GetDamage(EquipedWeapon.Damage + BaseDamage, EquipedWeapon.DefensePenetration, transform, hit.point, hit.collider);
			if (eo.Effector)
				eo.Effector.SpawnParticles(hit);
			
			if (SingletonMonoBehaviour<TargetInfoUIController>.Instance)	
				SingletonMonoBehaviour<TargetInfoUIController>.Instance.SetInto(eo.Health.Percents, eo.DisplayName);
			else
				Debug.LogWarning("NO TargetInfoUIController");

		}


		// Durability is reduced whether or not the shot hit anything.
		SingletonMonoBehaviour<PlayerEquipManager>.Instance.Disdurable(EquipedWeaponDurability, EquipedWeapon);

	}

	/// <summary>
	/// Waits for a full swing, up past half progress and back below it, before acting.
	/// </summary>
	IEnumerator BucketAttack()
	{
		if (!(Animator.GetFloat("AttackProgress") <= 0))
			yield break;

		Animator.SetBool("IsAttack", true);

		while (Animator.GetFloat("AttackProgress") < 0.5f)
			yield return null;

		while (Animator.GetFloat("AttackProgress") > 0.5f)
			yield return null;

		Animator.SetBool("IsAttack", false);

		RaycastHit hit;
		// Collide makes trigger colliders count, so drops set up as triggers can be reached.
		var drop = GetHittedAll<DropBase>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 0.3f, QueryTriggerInteraction.Collide);

		if (!drop)
			yield break;

		// A drop is collected only when it is pickup-able or has a nonzero PickupTime.
		if (!drop.IsPickupAble && drop.PickupTime == 0)
			yield break;

		drop.GetDrop(Animator.transform.position);

		SingletonMonoBehaviour<PlayerEquipManager>.Instance.Disdurable(EquipedWeaponDurability, EquipedWeapon);
	}

	/// <summary>
	/// Phase order is fixed: OnBegin, wait for the peak, run the peak, wait for the end, OnEnd.
	/// Each yielded routine runs to completion before the next step starts.
	/// </summary>
	IEnumerator UltimateAttack(AttackWeapon weapon)
	{
		if (!weapon.CanStart)
		{
			Debug.Log("!weapon.CanStart");
			yield break;
		}

		weapon.OnBegin();

		yield return weapon.WaitForPeak (Animator);

		yield return weapon.OnPeak ();

		yield return weapon.WaitForEnd(Animator);

		weapon.OnEnd();
	}
	#endregion

	void PlayerUpdate()
	{
		GetCrossHair(PersonInput.Instance._controller._firstPersonCamera._cameraTransform);
	}

	/// <summary>
	/// Sets crosshair states from what the attack ray currently hits. No weapon means CanAttack
	/// off. A SmartAI target makes the crosshair track its collider's center and show Peace when
	/// tamed, CanAttack otherwise; any other EnvironmentObject clears the crosshair and shows
	/// CanAttack.
	/// </summary>
	void GetCrossHair(Transform cameraTransform)
	{
		if (!SingletonMonoBehaviour<CrossHairUIController>.Instance)
			return;

		if (EquipedWeapon == null)
		{
			SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.CanAttack, false);
		}
		else
		{
            RaycastHit hit;
			var hitted = Camera.main ? GetHittedAll<EnvironmentObject>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 0.3f) : null;

			if (hitted)
			{
				var ai = hitted as GALMEZA.Game.AI.SmartAI;
				if (ai)
				{
					SingletonMonoBehaviour<CrossHairUIController>.Instance.UpdateTarget(ai != null ? ai.RigidCollider.bounds.center : hitted.transform.position + hitted.transform.up);
					if (ai.SmartAiTame && ai.SmartAiTame.IsTamed)
					{
						SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.Peace, true);
					}
					else
					{
						SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.CanAttack, true);
					}
				}
				else
				{
					SingletonMonoBehaviour<CrossHairUIController>.Instance.Clear();
					SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.Peace, false);
					SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.CanAttack, true);
				}

				// With auto attack on, an attack is requested on every update while a target stays
				// under the crosshair; Attack's busy check keeps this to one attack at a time.
				if (AutoAttack)
					Attack(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay);
			}
			else
			{
				// Losing the target switches auto attack off, which also raises
				// OnAutoAttackChange.
				AutoAttack = false;
				SingletonMonoBehaviour<CrossHairUIController>.Instance.Clear();
				SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.CanAttack, false);
				SingletonMonoBehaviour<CrossHairUIController>.Instance.AddState(CrossHairUIController.CrossHairStates.Peace, false);
			}
		}
	}

	#region Attack
	public void OnClick(Vector3 pos)
	{
        // When the click lands on something interactable, the attack goes ahead only if a hittable
        // EnvironmentObject is under the crosshair; otherwise the attack is tried unconditionally.
        if (Singleton<GALMEZA.Game.Interact.InteractionController>.Instance.CanInteract(pos) != null)
        {
            Debug.Log("Can interact");
            if (!CanAttack())
                return;
        }

        Attack(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay);
	}

	public bool CanAttack ()
	{
		if(EquipedWeapon == null)
			return false;

        RaycastHit hit;
        var eo = GetHittedAll<EnvironmentObject>(SingletonMonoBehaviour<CrossHairUIController>.Instance.attackRay, out hit, 0.3f, QueryTriggerInteraction.Ignore);

		// Requires both a hit EnvironmentObject and its IsHitable flag.
		return eo && eo.IsHitable;
    }

	public void Attack(Ray ray) 
	{
	
		if (EquipedWeapon == null)
			return;

		// Unity cannot start a coroutine on an inactive GameObject, so the request is dropped.
		if (!gameObject.activeInHierarchy)
			return;

		
		// AttackProgress must be exactly zero, so a new attack cannot start while the previous
		// animation is still unwinding.
		if (Animator.GetFloat("AttackProgress") == 0)
		{
			if (_setAction == null && _attack == null)
			{
				_setAction = SetAction(EquipedWeapon);
				StartCoroutine(_setAction);
			}
		}
	}
	#endregion

	#region Action Set
	/// <summary>
	/// Filled by Initialize from the AttackWeapon components on this GameObject; SetAction searches
	/// this array by Type.
	/// </summary>
	[SerializeField] AttackWeapon[] attacks;
	IEnumerator _attack, _setAction;

	public AttackWeapon GameAttackWeapon;


	[ContextMenu("Clear")]
	public void Clear()
	{
		_setAction = _attack = null;
	}

	[ContextMenu("Initialize")]
	public void Initialize()
	{
		attacks = GetComponents<AttackWeapon>();
	}

	IEnumerator SetAction(Weapon equipedWeapon)
	{
		GameAttackWeapon = attacks.FirstOrDefault(x => { return x.Type == equipedWeapon.AttackType; });

		if (GameAttackWeapon == null)
		{
			Debug.LogError("[PlayerAttack] There is no attack for type: " + equipedWeapon.AttackType);
			yield break;
		}

		// Gives the chosen attack a back-reference to this component for use during its phases.
		GameAttackWeapon._attack = this;

		// _attack stays set while UltimateAttack runs, which both blocks Attack and lets SetWeapon
		// stop it.
		_attack = UltimateAttack(GameAttackWeapon); yield return _attack; _attack = null;

		// Clearing the handles afterwards reopens Attack for the next swing.
		_setAction = null;
		GameAttackWeapon = null;
	}
	#endregion
}
