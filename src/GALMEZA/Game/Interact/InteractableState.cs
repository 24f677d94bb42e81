/*
 * Wraps one interactable as a state of the generic state machine, using the interactable itself as
 * the state's key. The state counts as active while its CanInteract is true and as ended once it
 * turns false, and entering it forwards to OnStateEnter.
 */
using GALMEZA.Patterns;
using UnityEngine;

namespace GALMEZA.Game.Interact
{
    public class InteractableState : FSMState<InteractableStateMachine, InteractableBase>
    {
        public InteractableBase _InteractableID;

        public InteractableState(InteractableBase interactableID)
        {
            _InteractableID = interactableID;
        }

        public override InteractableBase StateID
        {
            get
            {
                return _InteractableID;
            }
        }

        public override bool IsActive()
        {
            return _InteractableID.CanInteract;
        }

        public override bool IsEnded()
        {
            return !_InteractableID.CanInteract;
        }

        public override void Enter()
        {
            _InteractableID.OnStateEnter();
        }
    }
}
