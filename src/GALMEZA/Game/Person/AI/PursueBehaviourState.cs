/*
 * Chases the current target while it stands beyond attack range. IsActive requires damage above
 * zero, a target and an enabled agent. Enter restarts the agent at run speed and aims a leader at
 * the target. Execute re-aims at the target's current position every tick.
 */
namespace GALMEZA.Game.Person.AI
{
    using UnityEngine;
    using Game.AI;


    [System.Serializable]
	public class PursueBehaviourState : SmartAIBehaviourState
    {
		public override States StateID { get { return States.Purscue; } }

		private float rotSpeed = 15f;
		Vector3 newDestPos, oldRot;
		[SerializeField]
		bool _isActive;

		public Vector3 RunDestination;

		public override bool IsActive()
		{
			// Plain distance is used, so with attack distance 3 and bonus 1 pursuit holds only
			// beyond 4 units.
			return _isActive = Entity.Data.DamageScores>0 && Entity.TargetObject && Entity.NavAgent.enabled &&
				(Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude > Entity.Data.AttackDistance+Entity.AttackDistanceBonus;
		}
		public override bool IsEnded(){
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
