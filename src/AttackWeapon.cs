/*
 * Melee attack behaviour. It may start only when the animator's AttackProgress is back at 0, and
 * it raises IsAttack until the swing is halfway. At the peak it hits the first EnvironmentObject
 * under the crosshair ray, using the combined weapon, base and ammunition stats, and wears the
 * weapon by one use; subclasses reuse this OnPeak for their own hit.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// Оружие ближнего боя
/// </summary>
public class AttackWeapon : AttackWeaponBase
{
    public override GameItems.AttackType Type => GameItems.AttackType.Melee;
    /// <summary>
    /// The exact comparison with 0 means a new swing starts only once the previous swing's progress
    /// has fully returned to 0.
    /// </summary>
    public override bool CanStart => _attack.Animator.GetFloat("AttackProgress") == 0;

    public override IEnumerator WaitForPeak(Animator Animator)
    {
        Animator.SetBool("IsAttack", true);
        while (Animator.GetFloat("AttackProgress") < 0.5f)
            yield return null;
        Animator.SetBool("IsAttack", false);
    }
    public override IEnumerator OnPeak()
    {
        if (_attack.GetHittedAll<EnvironmentObject>(CrossHairUIController.Instance.attackRay, out RaycastHit hit, 0.3f, QueryTriggerInteraction.Ignore) is EnvironmentObject envObject)
        {
            Game.DataBase.Supply supply = _attack.GetSupply(_attack.EquipedWeapon);
            // Example: weapon Damage 10, BaseDamage 2 and supply Damage 3 give 15; without a
            // supply only the weapon and base values count.
            float damage = _attack.EquipedWeapon.Damage + _attack.BaseDamage;
            float Penetration = _attack.EquipedWeapon.DefensePenetration;
            if (supply != null)
            {
                Penetration += supply.DefensePenetration;
                damage += supply.Damage;
            }
            envObject.GetDamage(damage, Penetration, _attack.transform, hit.point, hit.collider);
            GameSignals.Attack?.Fire(EventConstants.Attack.ATTACK, envObject.SourceId.ToString(), _attack.EquipedWeapon.Id.ToString());
            // The weapon wears by one use per successful hit; a miss costs nothing.
            PlayerEquipManager.Instance.Disdurable(_attack.EquipedWeaponDurability, _attack.EquipedWeapon);
            if (envObject.Effector)
                envObject.Effector.SpawnParticles(hit);
            else
                Debug.LogWarning("N0 Effect0r");
            TargetInfoUIController.Instance.SetInto(envObject.Health.Percents, envObject.DisplayName);
        }
        yield break;
    }
    public override IEnumerator WaitForEnd(Animator Animator)
    {
        yield return null;
    }
}
