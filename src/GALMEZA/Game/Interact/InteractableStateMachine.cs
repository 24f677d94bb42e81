/*
 * Combines several interactables into one: each entry of allInteractable becomes a state, and the
 * machine itself is what the trigger and controller see. Reading CanInteract reselects the state
 * before answering. IconName, InteractTime and Use forward to whichever interactable is current,
 * so the icon and the delay follow the active step.
 */
using GALMEZA.Patterns;
using UnityEngine;
using GALMEZA.Reusable.Scriptable;

namespace GALMEZA.Game.Interact
{
    public class InteractableStateMachine : InteractableBase
    {
        public InteractableBase[] allInteractable;

        private FiniteStateMachine<InteractableStateMachine, InteractableBase> finiteStateMachine;

        public string CurrentState;
        public void Start()
        {
            InitializeStateMachine();
        }

        public void InitializeStateMachine()
        {
            finiteStateMachine = new FiniteStateMachine<InteractableStateMachine, InteractableBase>(this);
            foreach (var item in allInteractable)
            {
                finiteStateMachine.RegisterState(new InteractableState(item));
                // The trigger skips disabled components, so only this machine is offered as a
                // candidate, not its children.
                item.enabled = false;
                item.Initialize();
            }
        }

        public override void Use()
        {
            finiteStateMachine.CurrentState.StateID.Use();
        }

        [ContextMenu("SelectStates")]
        public void SelectStates()
        {
            if (finiteStateMachine != null)
            {
                // Walks from the last registered state down and stops at the first active one, so
                // later entries win; with states 0 and 2 both active, state 2 is chosen.
                for (int i = finiteStateMachine.Length - 1; i >= 0; i--)
                {
                    var state = finiteStateMachine[finiteStateMachine.Keys[i]];
                    if (state.IsActive())
                    {
                        // Switches only when nothing is current yet, or when the current state has
                        // ended and a different one is active; an active current state is never
                        // replaced.
                        if (finiteStateMachine.CurrentState == null || state != finiteStateMachine.CurrentState && finiteStateMachine.CurrentState.IsEnded())
                        {
                            CurrentState = state.StateID.IconName.ToString();
                            if (finiteStateMachine.CurrentState != null)
                                DespawnIcon();
                            // ChangeState has to run before SpawnIcon, because the icon's material
                            // comes from IconName, which reads the new current state.
                            finiteStateMachine.ChangeState(state.StateID);
                            SpawnIcon();
                        }
                        break;
                    }
                }
            }
        }
        public override bool CanInteract
        {
            get
            {
                if (!enabled)
                    return false;
                // Reading this property selects a state as a side effect, so any read may swap the
                // icon.
                SelectStates();
                return finiteStateMachine.CurrentState != null && finiteStateMachine.CurrentState.StateID.CanInteract;
            }
        }
        public override IconPath IconName
        {
            get
            {
                return finiteStateMachine.CurrentState.StateID.IconName;
            }
        }
        public override float InteractTime
        {
            get
            {
                return finiteStateMachine.CurrentState.StateID.InteractTime;
            }
        }
    }
}
