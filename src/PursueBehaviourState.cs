/*
 * Chase state for animals with positive damage. It runs toward a target beyond AttackDistance +
 * AttackDistanceBonus and re-aims at the target every tick. IsEnded is always true.
 */
using System;
using UnityEngine;
using GALMEZA.Game.AI;

/// <summary>
/// State of pursueing after target
/// </summary>
[Serializable]
public class PursueBehaviourState : SmartAIBehaviourState
{
    private Vector3 newDestPos;
    private Vector3 oldRot;

    [SerializeField]
    private bool _isActive;

    private float rotSpeed = 15f;

    public Vector3 RunDestination;
    public override States StateID
    {
        get { return States.Purscue; }
    }

    /// <summary>
    /// If entity can deal damage and target is out of attack distance
    /// </summary>
    /// <returns>State condition</returns>
    public override bool IsActive()
    {
        // This test mirrors AttackBehaviourState.IsNear with the comparison reversed. At exactly
        // the attack distance, the state is inactive and IsNear is false.
        return _isActive = Entity.Data.DamageScores > 0 && Entity.TargetObject && Entity.NavAgent.enabled &&
            (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude > Entity.Data.AttackDistance + Entity.AttackDistanceBonus;
    }

    /// <summary>
    /// Always ends to let other states be checked
    /// </summary>
    /// <returns>End state</returns>
    public override bool IsEnded()
    {
        return true;
    }

    public override void Enter()
    {
        Entity.NavAgent.isStopped = false;
        Entity.LerpSpeed(Entity.Data.RunSpeed);

        // A leader heads to the target, while a follower only stores a random point near the
        // leader in RunDestination. Execute then steers both to the target.
        if (Entity.Leader == Entity.SelfTransform)
        {
            Entity.NavAgent.SetDestination(Entity.TargetObject.transform.position);
        }
        else
        {
            RunDestination = SmartAI.RandomNavMeshPoint(Entity.Leader.transform.position, Entity.Data.PatrolRadius);
        }
    }

    /// <summary>
    /// Keeps moving toward the target
    /// </summary>
    public override void Execute()
    {
        // The destination is refreshed every tick because the target moves.
        Entity.NavAgent.SetDestination(Entity.TargetObject.transform.position);
    }

    /// <summary>
    /// Exit from state
    /// </summary>
    public override void Exit()
    {
    }
}
