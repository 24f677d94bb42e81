/*
 * Regroup state. It is active while the agent is enabled and farther than PatrolRadius from its
 * leader, keeps steering to the leader at run speed, and ends as soon as that condition fails.
 */
using System;
using UnityEngine;
using GALMEZA.Game.AI;

/// <summary>
/// State of returning to the leader
/// </summary>
[Serializable]
public class EvadeBehaviourState : SmartAIBehaviourState
{
    private Vector3 newDestPos;
    private float rotSpeed = 15f;

    public override States StateID
    {
        get { return States.Evade; }
    }

    /// <summary>
    /// If entity is too far from its leader
    /// </summary>
    /// <returns>State condition</returns>
    public override bool IsActive()
    {
        // The order of the && checks makes the null tests run before the distance is computed.
        return Entity.NavAgent && Entity.Leader && Entity.Data != null && Entity.NavAgent.enabled && (Entity.SelfTransform.position - Entity.Leader.position).magnitude > Entity.Data.PatrolRadius;
    }

    /// <summary>
    /// If state is not active anymore
    /// </summary>
    /// <returns>End state</returns>
    public override bool IsEnded()
    {
        return !IsActive();
    }

    public override void Enter()
    {
        Entity.NavAgent.isStopped = false;
        Entity.NavAgent.SetDestination(Entity.Leader.transform.position);
        Entity.LerpSpeed(Entity.Data.RunSpeed);
    }

    /// <summary>
    /// Keeps moving toward the leader
    /// </summary>
    public override void Execute()
    {
        // The destination is refreshed every tick because the leader keeps moving.
        Entity.NavAgent.SetDestination(Entity.Leader.position);
    }

    /// <summary>
    /// Exit from state
    /// </summary>
    public override void Exit()
    {
    }
}
