/*
 * Abstract base for attack behaviours: each holds the owning PlayerAttack in _attack, subclasses
 * fill the three coroutine phases, and OnBegin and OnEnd default to doing nothing.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// Оружие
/// </summary>
public abstract class AttackWeaponBase : MonoBehaviour
{
    public PlayerAttack _attack;
    public virtual GameItems.AttackType Type => GameItems.AttackType.Melee;
    public virtual bool CanStart => true;
    public virtual void OnBegin() { }
    public abstract IEnumerator WaitForPeak(Animator Animator);
    public abstract IEnumerator OnPeak();
    public abstract IEnumerator WaitForEnd(Animator Animator);
    public virtual void OnEnd() { }
}
