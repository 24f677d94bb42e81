/*
 * Flee state for animals with no damage. It picks a NavMesh point and runs there, and stays active
 * until the entity is within StopingDistance of that point on the ground plane. IsEnded always
 * returns true.
 */
using UnityEngine;
using System;

/// <summary>
/// State for escaping from danger
/// </summary>
[Serializable]
public class EscapeBehaviourState : SmartAIBehaviourState
{
    [SerializeField]
    private bool _isActive;

    public Vector3 EscapeDestination;
    public bool EscapeDestinationInited;
    public float StopingDistance = 3f;

    public override GALMEZA.Game.AI.States StateID
    {
        get { return GALMEZA.Game.AI.States.Escape; }
    }

    /// <summary>
    /// Squared horizontal distance. It is compared with StopingDistance squared (3 gives 9), which
    /// avoids a square root.
    /// </summary>
    public float SqrMagnitude
    {
        get { return Vector3.Scale(Entity.SelfTransform.position - EscapeDestination, Vector3.one - Vector3.up).sqrMagnitude; }
    }

    /// <summary>
    /// Activation condition
    /// </summary>
    /// <returns>Able to active</returns>
    public override bool IsActive()
    {
        // Until a destination is chosen, only the target and damage conditions apply.
        _isActive = (Entity.TargetObject != null && (!EscapeDestinationInited || SqrMagnitude > StopingDistance * StopingDistance) && (Entity.Data.DamageScores <= 0));
        return _isActive;
    }

    /// <summary>
    /// Desactivation condition, true in this case, becourse it need to switch any patrol/idle state
    /// </summary>
    /// <returns>It is time to go back</returns>
    public override bool IsEnded()
    {
        return true;
    }

    /// <summary>
    /// Selecting destination of escape
    /// </summary>
    public override void Enter()
    {
        Entity.NavAgent.isStopped = false;
        if (Entity.Leader == Entity.SelfTransform)
        {
            // A leader flees ReactionRadius past itself along the line from the target. Example:
            // target at origin, self at (5,0,0) and radius 10 give a point sampled around
            // (15,0,0).
            EscapeDestination = GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(Entity.SelfTransform.position + (Entity.SelfTransform.position - Entity.TargetObject.transform.position).normalized * Entity.Data.ReactionRadius, Entity.Data.ReactionRadius);
            EscapeDestinationInited = true;
        }
        else
        {
            // Followers scatter within PatrolRadius of their own position instead of fleeing along
            // that line.
            EscapeDestination = GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(Entity.transform.position, Entity.Data.PatrolRadius);
            EscapeDestinationInited = true;
        }
        Entity.NavAgent.SetDestination(EscapeDestination);
    }

    /// <summary>
    /// Running speed toward entity`s destination
    /// </summary>
    public override void Execute()
    {
        Entity.LerpSpeed(Entity.Data.RunSpeed);
    }

    /// <summary>
    /// Exit from state
    /// </summary>
    public override void Exit()
    {
        // Clearing the flag makes IsActive skip the distance test until the next Enter.
        EscapeDestinationInited = false;
    }
}
