/*
 * Wandering state, active while there is no target and PatrolDestination is more than
 * StopingDistance away horizontally. Enter picks a NavMesh point near the group or leader, and
 * Execute blends walk and run speed by distance. Exit resets the destination to Vector3.zero, so
 * IsActive then measures distance to the world origin until the next Enter.
 */
using GALMEZA.Reusable;
using UnityEngine;
using GALMEZA.Patterns;

/// <summary>
/// Default (usually) state for entity for patrol zone of a group
/// </summary>
[System.Serializable]
public class PatrolBehaviourState : SmartAIBehaviourState
{
    private UnityEngine.AI.NavMeshHit hit;
    /// <summary>
    /// Last value computed by SqrMagnitude.
    /// </summary>
    public float _sqrMagnitude;

    [SerializeField]
    private bool _isActive;
    public GALMEZA.Reusable.RangedFloat WalkRunDistance = new GALMEZA.Reusable.RangedFloat(10f, 20f);

    public Vector3 PatrolDestination;
    public float StopingDistance = 3f;

    public override GALMEZA.Game.AI.States StateID
    {
        get { return GALMEZA.Game.AI.States.Patrol; }
    }

    public float SqrMagnitude
    {
        get
        {
            _sqrMagnitude = Vector3.ProjectOnPlane(PatrolDestination - Entity.SelfTransform.position, Vector3.up).sqrMagnitude;
            return Vector3.ProjectOnPlane(PatrolDestination - Entity.SelfTransform.position, Vector3.up).sqrMagnitude;
        }
    }

    /// <summary>
    /// First check in changing state
    /// </summary>
    /// <returns>True if able enter into state</returns>
    public override bool IsActive()
    {
        // Example: StopingDistance 3 requires a squared distance greater than 9.
        _isActive = SqrMagnitude > StopingDistance * StopingDistance && Entity.TargetObject == null;
        return _isActive;
    }

    /// <summary>
    /// Selecting random destinatin on patrol zone
    /// </summary>
    public override void Enter()
    {
        // Without a leader, no destination is chosen and the agent is left as it was.
        if (!Entity.Leader)
        {
            return;
        }

        NewDestPoint(Entity);
        Entity.NavAgent.isStopped = false;
        Entity.NavAgent.SetDestination(PatrolDestination);
    }

    public void  NewDestPoint(GALMEZA.Game.AI.SmartAI entity)
    {
        Vector3 point = Vector3.zero;
        // Leaders roam over GroupPatrolRadius, followers over PatrolRadius.
        var radius = entity.Leader == entity.SelfTransform ? entity.Data.GroupPatrolRadius : entity.Data.PatrolRadius;

        if (entity.Group != null)
        {
            // Within a group, the leader wanders around the group object and followers wander
            // around the leader.
            point = entity.Leader == entity.SelfTransform ? entity.Group.transform.position : entity.Leader.position;
            PatrolDestination = GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(point, radius);

        }
        else
        {
            // Example: a lone leader at the origin facing +z with radius 10 samples within 5 of
            // (0,0,10).
            point = entity.Leader.position + entity.Leader.forward * radius;
            PatrolDestination = GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(point, radius / 2);
        }
    }

    /// <summary>
    /// Adaptive velocity toward entity`s destination
    /// </summary>
    public override void Execute()
    {
        // The speed blend is walk + (run - walk) * p. With walk 2, run 6 and p 0.5 the result is
        // 4.
        float lerpPercents = WalkRunDistance.Percents(Mathf.Sqrt(this.SqrMagnitude));

        // No adaptive for rotation speed because upgraded pivot on nav-agent to the middle of entity
        Entity.LerpSpeed(Entity.Data.WalkSpeed + (Entity.Data.RunSpeed - Entity.Data.WalkSpeed) * lerpPercents);
        // The animator receives 1 + p, so p from 0 to 1 maps to 1 to 2.
        Entity.Animator.SetFloat("Speed", 1 + lerpPercents);
        Entity.NavAgent.SetDestination(PatrolDestination);
    }

    /// <summary>
    /// Exit from state
    /// </summary>
    public override void Exit()
    {
        PatrolDestination = Vector3.zero;
    }
}
