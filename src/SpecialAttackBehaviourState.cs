/*
 * Attacks a target within reach once the attack rate has passed since the last attack. Entering
 * stops the agent, fires the Attack trigger, deals damage at once and plays any attack sound. The
 * state lasts until animator layer 1 is back in its Default state; then the agent moves again and
 * the trigger is cleared.
 */
using GALMEZA.Game.AI;
using GALMEZA.Game.Person;
using UnityEngine;

[System.Serializable]
public class SpecialAttackBehaviourState : SmartAIBehaviourState
{
    [SerializeField] private bool _isActive;
    public float RotationSpeed = 1;
    [SerializeField] private float _timer;
    [SerializeField] private float attackTimer;

    public override States StateID { get { return States.Attack; } }

    public override bool IsActive()
    {
        // Reach is the data's attack distance plus the entity's bonus. The cooldown runs from the
        // time stamped in Enter: with AttackRate 2 and an attack entered at 10 s, this cannot pass
        // before 12 s.
        return _isActive = Entity.TargetObject && Entity.Data != null
                                               && Time.time - _timer > Entity.Data.AttackRate
                                               && Entity.Data.DamageScores > 0
                                               && (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude < Entity.Data.AttackDistance + Entity.AttackDistanceBonus;
    }

    public override bool IsEnded()
    {
        return Entity.Animator.GetCurrentAnimatorStateInfo(1).IsName("Default");
    }

    public override void Enter()
    {
        Entity.NavAgent.isStopped = true;
        Entity.LerpSpeed(0);
        Entity.Animator.SetTrigger("Attack");
        _timer = Time.time;
        Entity.TargetObject.GetDamage(Entity.Data.DamageScores, 10);
        if (Entity.AttackSounds)
        {
            Entity.AttackSounds.Play(Entity.AudioSource);
        }
        attackTimer = 0;
    }

    public override void Execute()
    {
        Entity.SelfTransform.forward = Vector3.Lerp(Entity.SelfTransform.forward, Vector3.ProjectOnPlane(Entity.TargetObject.transform.position - Entity.SelfTransform.position, Vector3.up).normalized, Time.deltaTime * RotationSpeed);
    }

    public override void Exit()
    {
        Entity.NavAgent.isStopped = false;
        Entity.Animator.ResetTrigger("Attack");
    }
}
