/*
 * Bow variant of the melee attack that needs equipped ammunition. It spawns an arrow model at
 * ArrowDot and keeps it aimed at ArrowTarget while the arrow stays parented. At the peak it reuses
 * the melee hit, uses up one unit of the supply, detaches the arrow and launches it at the target
 * found first.
 */
using System;
using System.Collections;
using System.Linq;
using CnControls;
using GALMEZA.Game;
using UnityEngine;
[CreateAssetMenu(menuName = "ScriptableObjects/BowAttack")]
public class BowAttack : AttackWeapon
{
    [Header("Bow")]
    public Transform ArrowDot;
    public Transform ArrowTarget;
    GameObject _arrow;
    public override GameItems.AttackType Type => GameItems.AttackType.Bow;
    public override bool CanStart
    {
        get
        {
            bool hasSupply = _attack.GetSupply(_attack.EquipedWeapon) != null;
            if (!hasSupply)
                TipsController.Instance.SetTip("Wrong Supply Equiped.", false);
            return hasSupply;
        }
    }

    public override void OnBegin()
    {
        var supply = PlayerEquipManager.Instance.EquipedItems.FirstOrDefault(x => x.Key.EquipReference == GameItems.EquipReference.Supply);
        var supplyRecord = supply.Value;

        // The prefab is loaded from Resources under Items/ plus the supply record's Name and
        // parented to ArrowDot, so it follows the bow until OnPeak detaches it.
        _arrow = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(Resources.Load("Items/" + supplyRecord.Name) as GameObject, ArrowDot.position, ArrowDot.rotation, ArrowDot, Vector3.one);
        _attack.StartCoroutine(Sync(_arrow.transform, ArrowTarget));
    }

    public override IEnumerator WaitForPeak(Animator Animator)
    {
        Animator.SetBool("IsAttack", true);
        while (Animator.GetFloat("AttackProgress") < 1)
        {
            yield return null;
        }
        // After a full draw the shot is held while Screen Touch stays pressed; releasing it lowers
        // IsAttack, and the peak comes once progress falls to 0.9 or less.
        while (CnInputManager.GetButton("Screen Touch"))
        {
            yield return null;
        }
        Animator.SetBool("IsAttack", false);
        while (Animator.GetFloat("AttackProgress") > 0.9f)
            yield return null;
    }

    public override IEnumerator OnPeak()
    {
        // The target is taken before base.OnPeak runs and with the default trigger setting, so the
        // arrow's aim is chosen apart from the melee hit.
        var target = _attack.GetHittedAll<EnvironmentObject>(CrossHairUIController.Instance.attackRay, out RaycastHit hit, 0.3f);
        yield return base.OnPeak();
        var supply = PlayerEquipManager.Instance.EquipedItems.FirstOrDefault(x => x.Key.EquipReference == GameItems.EquipReference.Supply);
        PlayerEquipManager.Instance.Disdurable(supply.Value, supply.Key);
        _arrow.transform.SetParent(null);
        _arrow.GetComponent<ArrowScript>().LaunchTo(target);
    }

    IEnumerator Sync(Transform arrowDot, Transform arrowTarget)
    {
        // The loop runs while ArrowDot has any child, for example until OnPeak unparents the
        // arrow; the parameter arrowDot is the arrow's own transform.
        while (ArrowDot.childCount > 0)
        {
            arrowDot.up = arrowTarget.position - arrowDot.position;
            yield return null;
        }
    }
}
