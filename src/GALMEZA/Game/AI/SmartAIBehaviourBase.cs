using UnityEngine;

namespace GALMEZA.Game.AI
{
    /// <summary>
    /// Base class for smart ai behaviour
    /// </summary>
    public abstract class SmartAIBehaviourBase : MonoBehaviour
    {
        public string activeState;
        public FiniteStateMachine<SmartAI, States> StateMachine;

        public SmartAIBehaviourBase()
        {
        }

        public bool CheckState(States state)
        {
            return state == StateMachine.GetCurrentState();
        }

        public void ChangeState(States newState)
        {
            StateMachine.ChangeState(newState);
        }

        public virtual void Initialize(SmartAI root)
        {
        }

        public void UpdateStateMachine()
        {
            if (StateMachine == null)
                return;

            SelectStates();

            StateMachine.Update();
        }

        public void SelectStates()
        {
            for (int i = StateMachine.Length - 1; i >= 0; i--)
            {
                FSMState<SmartAI, States> fSMState = StateMachine[StateMachine.Keys[i]];

                if (fSMState.IsActive())
                {
                    if (StateMachine.CurrentState != fSMState && StateMachine.CurrentState.IsEnded())
                    {
                        StateMachine.ChangeState(fSMState.StateID);
                    }

                    break;
                }
            }
        }
    }
}
