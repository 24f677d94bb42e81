/*
 * Once health falls below 10 percent, stops the creature, calls its tame handler, moves its
 * collider to layer 29 and plays the death animation. Leaving clears the death flag.
 */
using GALMEZA.Game.AI;
using UnityEngine;

[System.Serializable]
public class TameBehaviourState : SmartAIBehaviourState
{
    public override States StateID { get { return States.Tame; } }

    public override bool IsActive()
    {
        return Entity.Health.Percents < 0.1f;
    }

    public override void Enter()
    {
        Entity.NavAgent.isStopped = true;
        Entity.SmartAiTame.Call();
        Entity.RigidCollider.gameObject.layer = (int)Layers.PhysicLayers.Interactable;
        Entity.Animator.SetBool("IsDead", true);
    }

    public override void Execute()
    {

    }

    public override void Exit()
    {
        Entity.Animator.SetBool("IsDead", false);
    }
}
