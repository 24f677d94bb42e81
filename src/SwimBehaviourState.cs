/*
 * Chases a target while a damaging creature is beyond attack reach. Entering starts the agent at
 * run speed, and every frame the destination is reset to the target's current position. The state
 * reports the Purscue ID and always reports itself ended, so it never holds the machine in place.
 */
using GALMEZA.Game.AI;
using UnityEngine;

[System.Serializable]
public class SwimBehaviourState:SmartAIBehaviourState
{
    private Vector3 newDestPos;

    [SerializeField] private bool _isActive;
    public Vector3 RunDestination;
    private float rotSpeed = 15f;
    private Vector3 oldRot;

    public override States StateID { get { return States.Purscue; } }

    public override bool IsActive()
    {
        // Uses the same reach as attacking but compares with >, so at exactly that distance
        // neither check passes.
        _isActive = Entity.Data.DamageScores > 0 && Entity.TargetObject && Entity.NavAgent.enabled && (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude > Entity.Data.AttackDistance + Entity.AttackDistanceBonus;
        return _isActive;
    }

    public override bool IsEnded()
    {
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
            RunDestination = GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(Entity.Leader.transform.position, Entity.Data.PatrolRadius);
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
