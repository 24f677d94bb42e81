/*
 * Fishing rod attack that needs equipped ammunition. At mid-swing it throws a pooled cork forward
 * and draws the line every frame until the throw reports a landing. A landing on a Water-tagged
 * object stores its DropBase and starts FishingSystem. WaitForEnd holds the attack open while
 * FishingSystem is active, then lowers the rod and returns the cork to the pool, and OnEnd wears
 * the rod by one use.
 */
using System.Collections;
using UnityEngine;
using CnControls;
using System;
using Game.Fishing;

[CreateAssetMenu(menuName = "ScriptableObjects/BucketAttack")]
public class FishingAttack : AttackWeapon
{
    private ArrowScript _cork;
    public GameItems.DropBase WaterFound;
    public bool Processed;
    [Header("Префаб поплавка:")]
    [SerializeField] private GameObject _corkPrefab = null;
    [SerializeField] private Transform _fishingRodSpawnDot = null;
    private Transform _bendTransform;
    [Header("Сегменты удочки (гнущиеся):")]
    [SerializeField] private int _bendBones = 4;

    public override GameItems.AttackType Type => GameItems.AttackType.Fishing;
    public override bool CanStart
    {
        get
        {
            bool canStart = _attack.GetSupply(_attack.EquipedWeapon) != null;
            if (!canStart)
                TipsController.Instance.SetTip("Wrong Supply Equiped.", false);
            return canStart;
        }
    }

    public override IEnumerator WaitForPeak(Animator Animator)
    {
        Debug.Log("Fishing WaitForPeak");
        Animator.SetBool("IsAttack", true);
        while (Animator.GetFloat("AttackProgress") < 0.5f)
        {
            yield return null;
        }
    }

    public override IEnumerator OnPeak()
    {
        Debug.Log("Fishing OnPeak");
        yield return CorkFlying();
    }
    public override IEnumerator WaitForEnd(Animator Animator)
    {
        Debug.Log("Fishing WaitForEnd");
        while (FishingSystem.Instance.IsActive)
            yield return null;
        Animator.SetBool("IsAttack", false);
        Debug.Log("Fishing IsAttack");
        while (Animator.GetFloat("AttackProgress") > 0.5f)
            yield return null;
        // The cork is despawned only after the rod animation falls back to halfway, and _cork is
        // nulled so the next throw spawns a fresh one.
        DespawnCork();
    }
    public override void OnEnd()
    {
        Debug.Log("Fishing OnEnd");
        PlayerEquipManager.Instance.Disdurable(_attack.EquipedWeaponDurability, _attack.EquipedWeapon);
    }

    public IEnumerator CorkFlying()
    {
        Processed = false;
        if (_cork == null)
        {
            _cork = CorkCreating();
        }

        BendFunc(1);
        _cork.Initialize(5, 0.15f);
        // The mask holds one bit per layer index, Water and Ground. ProcessThrow is handed in as
        // the callback, and it is the only code here that sets Processed true, which ends the loop
        // below.
        _cork.StartThrow(_attack.transform.forward, (1 << (int)Layers.PhysicLayers.Water) | (1 << (int)Layers.PhysicLayers.Ground), ProcessThrow);
        BendFunc(0);

        while (!Processed)
        {
            _cork.LineSetActive(_cork.transform.position, _fishingRodSpawnDot.position);
            yield return null;
        }
        // ProcessThrow sets WaterFound to null on any landing that is not tagged Water, so a
        // ground hit ends the peak without fishing.
        if (WaterFound != null)
        {
            FishingSystem.Instance.StartFishing();
        }
    }
    public void ProcessThrow(Transform catchedTransform)
    {
        Processed = true;
        Debug.Log("ProcessThrow" + (catchedTransform ? catchedTransform.gameObject.name : "nothing"));
        if (catchedTransform && catchedTransform.CompareTag("Water"))
        {
            WaterFound = catchedTransform.GetComponent<GameItems.DropBase>();
            return;
        }
        WaterFound = null;
    }

    private ArrowScript CorkCreating()
    {
        if (!_corkPrefab)
        {
            return null;
        }
        ArrowScript newCork = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(_corkPrefab).GetComponent<ArrowScript>();
        newCork.transform.position = _fishingRodSpawnDot.position;
        // With no parent, the cork moves in world space instead of with the rod.
        newCork.transform.parent = null;

        return newCork;
    }
    private void DespawnCork()
    {
        if (!_cork)
            return;
        AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(_cork.gameObject);
        _cork = null;
    }
    private void BendFunc (float bendForce)
    {
        if (!_bendTransform)
            return;
        for (int i=0; i<_bendBones; i++) //отгибаем все дочерние шарниры
        {
            // Each step sets the current joint's local Z angle to bendForce degrees and then moves
            // _bendTransform to its parent, so the field ends up _bendBones levels above where it
            // started.
            _bendTransform.localEulerAngles = (Vector3.forward *bendForce);
            _bendTransform = _bendTransform.parent;
        }
    }
}
