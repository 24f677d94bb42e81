/*
 * Runs toward the current target once it is beyond attack range, with the same steps as the pursue
 * state. IsActive requires damage above zero, a target and an enabled agent. Enter restarts the
 * agent at run speed. Execute sets the target's current position as the destination every tick.
 */
namespace GALMEZA.Game.Person.AI
{
    using UnityEngine;
    using Game.AI;


    [System.Serializable]
    public class SwimBehaviourState : SmartAIBehaviourState
    {
        public override States StateID { get { return States.Purscue; } }

        private float rotSpeed = 15f;
        Vector3 newDestPos, oldRot;
        [SerializeField]
        bool _isActive;

        public Vector3 RunDestination;

        public override bool IsActive()
        {
            // The range includes the per-entity bonus: attack distance 3 and bonus 1 mean the
            // state applies only beyond 4 units.
            _isActive = Entity.Data.DamageScores > 0 && Entity.TargetObject && Entity.NavAgent.enabled &&
                (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude > Entity.Data.AttackDistance + Entity.AttackDistanceBonus;
            return _isActive;
        }
        public override bool IsEnded()
        {
            // This always reports ended.
            return true;
        }

        public override void Enter()
        {
            Entity.NavAgent.isStopped = false;
            Entity.LerpSpeed(Entity.Data.RunSpeed);
            if (Entity.Leader == Entity.SelfTransform)
            {
                Entity.NavAgent.SetDestination(Entity.TargetObject.transform.position);
            }
            else
            {
                // A follower only stores a random point near the leader here. Its agent is first
                // pointed at the target by Execute.
                RunDestination = SmartAI.RandomNavMeshPoint(Entity.Leader.transform.position, Entity.Data.PatrolRadius, null);
            }
        }



        public override void Execute()
        {
            Entity.NavAgent.SetDestination(Entity.TargetObject.transform.position);
        }



        public override void Exit()
        {

        }
    }
}
