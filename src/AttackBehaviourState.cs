/*
 * One attack cycle. It is active when a hittable target is within AttackDistance +
 * AttackDistanceBonus, damage is positive, the cooldown has passed and the first half of
 * AttackRate has not. Enter stops the agent and triggers the animation, Execute turns toward the
 * target and advances attackTimer, and Exit applies damage once and resets.
 */
using System;
using UnityEngine;
using GALMEZA.Game.AI;

/// <summary>
/// State of attacking the target
/// </summary>
[Serializable]
public class AttackBehaviourState : SmartAIBehaviourState
{
    [SerializeField]
    private bool _isActive;
    [SerializeField]
    private bool _isEnded;
    /// <summary>
    /// Time.time stamp from which the cooldown is measured. It starts at 0, so the first attack
    /// waits until Time.time passes AttackRate.
    /// </summary>
    [SerializeField]
    private float _timer;
    /// <summary>
    /// Seconds spent in the current attack. Exit resets it.
    /// </summary>
    [SerializeField]
    private float attackTimer = 0;

    public float RotationSpeed = 1;

    public override States StateID
    {
        get { return States.Attack; }
    }

    /// <summary>
    /// Condition to start behavior
    /// </summary>
    /// <returns>Start next state</returns>
    public override bool IsActive()
    {
        _isActive = (Entity.TargetObject != null && Entity.TargetObject.IsHitable && Entity.Data != null && IsCooldowned() &&
                IsAttackInProgress() && Entity.Data.DamageScores > 0 && IsNear());
        return _isActive;
    }

    public bool IsNear()
    {
        return (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude < (Entity.Data.AttackDistance + Entity.AttackDistanceBonus);
    }

    /// <summary>
    /// Example: AttackRate 2 gives a one-second window.
    /// </summary>
    public bool IsAttackInProgress()
    {
        return attackTimer <= Entity.Data.AttackRate / 2;
    }

    /// <summary>
    /// Example: with AttackRate 2 and _timer 10, the next attack is allowed after time 12.
    /// </summary>
    public bool IsCooldowned()
    {
        return Time.time - _timer > Entity.Data.AttackRate;
    }

    /// <summary>
    /// Condition to end behavior
    /// </summary>
    /// <returns>End current state</returns>
    public override bool IsEnded()
    {
        // Requires both the window to have passed and animator layer 1 to be back in "Default", so
        // Exit's damage follows the animation.
        return _isEnded = IsAttackInProgress() == false && Entity.Animator.GetCurrentAnimatorStateInfo(1).IsName("Default");
    }

    /// <summary>
    /// Enter into state
    /// </summary>
    public override void Enter()
    {
        Entity.NavAgent.isStopped = true;
        Entity.LerpSpeed(0);
        Entity.Animator.SetTrigger("Attack");

        if (Entity.AttackSounds != null)
        {
            Entity.AttackSounds.Play(Entity.AudioSource);
        }
    }

    /// <summary>
    /// When inside of state
    /// </summary>
    public override void Execute()
    {
        attackTimer += Time.deltaTime;
        if(Entity.TargetObject == null)
        {
            return;
        }

        // Turns only horizontally. The lerp factor is deltaTime * RotationSpeed.
        Entity.SelfTransform.forward = Vector3.Lerp(
             Entity.SelfTransform.forward, Vector3.ProjectOnPlane(Entity.TargetObject.transform.position - Entity.SelfTransform.position, Vector3.up).normalized, Time.deltaTime * RotationSpeed);
         
        // Past the window, the stamp refreshes every tick, so the cooldown counts from the last
        // tick spent in this state.
        if (!IsAttackInProgress())
        {
            _timer = Time.time;
        }
    }

    /// <summary>
    /// exit from state
    /// </summary>
    public override void Exit()
    {
        attackTimer = 0;
        if (Entity.TargetObject != null)
        {
            // Damage lands here, when the state is left. The remaining arguments are null and a
            // zero vector.
            Entity.TargetObject.GetDamage(Entity.Data.DamageScores, Entity.Data.DefensePenetration, null, new Vector3(), null);
        }
        Entity.NavAgent.isStopped = false;
        Entity.Animator.ResetTrigger("Attack");
        
    }
}
