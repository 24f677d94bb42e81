/*
 * Walks or runs the character to a random navmesh point around its group or leader, faster the
 * farther away that point is. Enter picks the point and starts the agent. Execute re-sends it each
 * tick and sets speed and animation. IsActive stays true until the agent is within stopping
 * distance or gains a target. Exit resets the point to zero.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GALMEZA.Game.Person.AI
{
    using Game.AI;
    using Reusable;


    [System.Serializable]
    public class PatrolBehaviourState : SmartAIBehaviourState
    {
        public override States StateID { get { return States.Patrol; } }

        NavMeshHit hit;
        public float _sqrMagnitude;
        [SerializeField]
        bool _isActive;

        public RangedFloat WalkRunDistance = new RangedFloat(10, 20);

        public float SqrMagnitude
        {
            // Height is projected away so slopes don't count, and reading the property also caches
            // the value in _sqrMagnitude.
            get {  return _sqrMagnitude = Vector3.ProjectOnPlane(PatrolDestination - Entity.SelfTransform.position, Vector3.up).sqrMagnitude; }
        }

        public override bool IsActive()
        {
            // Squared values are compared to avoid a square root: with stopping distance 2,
            // patrolling holds while the flat distance exceeds 2 (squared 4).
            return _isActive = SqrMagnitude > Mathf.Pow(Entity.NavAgent.stoppingDistance,2) && !Entity.TargetObject;
        }

        public override void Enter()
        {
            if (!Entity.Leader)
                return;
            PatrolDestination = CalculateDestination(Entity);

            Entity.NavAgent.isStopped = false;
            Entity.NavAgent.SetDestination(PatrolDestination);
        }

        public Vector3 PatrolDestination;

        public Vector3 CalculateDestination(SmartAI entity)
        {
            Vector3 center = Vector3.zero;
            // The leader patrols the group-sized radius around the group, and followers use their
            // own radius around the leader.
            float patrolRadius = entity.Leader == entity.SelfTransform ? entity.Data.GroupPatrolRadius: entity.Data.PatrolRadius;
            if (entity.Group)
            {
                center = (entity.Leader == entity.SelfTransform) ? entity.Group.transform.position : entity.Leader.position;
                return SmartAI.RandomNavMeshPoint(center, patrolRadius, null);
            }
            else
            {
                // With no group, the search centre is one radius ahead of the leader and half as
                // wide: radius 10 gives a 5-unit circle 10 units ahead.
                center = (entity.Leader.position + entity.Leader.forward * patrolRadius);
                return SmartAI.RandomNavMeshPoint(center, patrolRadius / 2, null);
            }
        }

        public override void Execute()
        {
            float percents = WalkRunDistance.Percents(Mathf.Sqrt(SqrMagnitude));
            // For example, walk 2, run 6 and percents 0.5 give a target speed of 4.
            Entity.LerpSpeed(Entity.Data.WalkSpeed + (Entity.Data.RunSpeed - Entity.Data.WalkSpeed) * percents);
            Entity.Animator.SetFloat("Speed", 1f + percents);
            Entity.NavAgent.SetDestination(PatrolDestination);
        }

        public override void Exit()
        {
            PatrolDestination = Vector3.zero;
        }
    }


}
