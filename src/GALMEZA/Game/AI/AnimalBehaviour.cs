/*
 * Animal AI that builds a finite state machine over its entity from eight serialized states and
 * starts it in idle. Each state object is tuned in the inspector, registered once per Initialize,
 * and bound to the same root entity through the machine.
 */
using UnityEngine;

namespace GALMEZA.Game.AI
{
    /// <summary>
    /// Behavior class for ai of animals
    /// </summary>
    public class AnimalBehaviour : SmartAIBehaviourBase
    {
        #region States
        /// <summary>
        /// Each state is a serialized field, so per-animal values come from the inspector. The
        /// initializers only supply defaults.
        /// </summary>
        [Space(10f)]
        [SerializeField]
        protected IdleBehaviourState _idleState = new IdleBehaviourState();

        [SerializeField]
        protected PatrolBehaviourState _patrolState = new PatrolBehaviourState();

        [SerializeField]
        protected EscapeBehaviourState _escapeState = new EscapeBehaviourState();

        [SerializeField]
        protected PursueBehaviourState _pursueState = new PursueBehaviourState();

        [SerializeField]
        protected AttackBehaviourState _attackState = new AttackBehaviourState();

        [SerializeField]
        protected EvadeBehaviourState _evadeState = new EvadeBehaviourState();

        [SerializeField]
        protected TameBehaviourState _tameState = new TameBehaviourState();

        [SerializeField]
        protected DieBehaviourState _dieState = new DieBehaviourState();
        #endregion

        /// <summary>
        /// Initializes all states
        /// </summary>
        /// <param name="root">Entity of this behaviour</param>
        public override void Initialize(SmartAI root)
        {
            // A new machine replaces any earlier one, so calling Initialize again resets the
            // animal to idle.
            StateMachine = new FiniteStateMachine<SmartAI, States>(root);
            StateMachine.RegisterState(_idleState);
            StateMachine.RegisterState(_patrolState);
            StateMachine.RegisterState(_escapeState);
            StateMachine.RegisterState(_pursueState);
            StateMachine.RegisterState(_attackState);
            StateMachine.RegisterState(_evadeState);
            StateMachine.RegisterState(_tameState);
            StateMachine.RegisterState(_dieState);

            // Idle is a safe start because its IsActive always returns true.
            StateMachine.ChangeState(_idleState.StateID);
        }
    }
}
