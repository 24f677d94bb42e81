/*
 * Death state. Enter stops the agent, makes the drop pickable, moves the collider to layer 29 and
 * sets IsDead, and Exit undoes each of these steps.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.AI
{
    /// <summary>
    /// State of entity`s death
    /// </summary>
    [Serializable]
    public class DieBehaviourState : SmartAIBehaviourState
    {
        public override States StateID
        {
            get { return States.Die; }
        }

        /// <summary>
        /// Active when entity`s health is depleted
        /// </summary>
        /// <returns>State is active</returns>
        public override bool IsActive()
        {
            // Only exactly zero counts; any remaining fraction keeps the entity out of this state.
            return Entity.Health.Percents == 0;
        }

        public override void Enter()
        {
            Entity.NavAgent.isStopped = true;

            if (Entity.Drop != null)
            {
                Entity.Drop.IsPickupAble = true;
            }
            Entity.RigidCollider.gameObject.layer = (int)Layers.PhysicLayers.Interactable;
            Entity.Animator.SetBool("IsDead", true);
        }

        public override void Execute() { }

        /// <summary>
        /// Exit from state
        /// </summary>
        public override void Exit()
        {
            Entity.NavAgent.isStopped = false;
            if (Entity.Drop != null)
            {
                Entity.Drop.IsPickupAble = false;
            }
            Entity.Animator.SetBool("IsDead", false);
            // Layer 0 is restored whatever the layer was before Enter.
            Entity.RigidCollider.gameObject.layer = 0;
        }

        /// <summary>
        /// Applies the Enter or Exit changes directly for either direction, outside the state
        /// machine.
        /// </summary>
        public void SetActive(bool state)
        {
            Entity.NavAgent.isStopped = state;

            if (Entity.Drop != null)
            {
                Entity.Drop.IsPickupAble = state;
            }
            Entity.RigidCollider.gameObject.layer = state ? (int)Layers.PhysicLayers.Interactable : 0;

            Entity.Animator.SetBool("IsDead", state);
        }
    }
}
