/*
 * Builds the character state machine and defines the states it uses. Initialize creates a machine
 * over the SmartAI root, registers idle, patrol, pursue, attack, return-to-leader and death
 * states, and starts in idle. All states read and drive the same Entity: its NavMeshAgent,
 * Animator, health and target. Attack stops the agent while an animator-driven swing plays and
 * deals damage when it is left. Death and the idle checks key off Health.Percents, and the return
 * state pulls followers back toward their leader.
 */
using UnityEngine;
using GALMEZA.Game.AI;
using GALMEZA.Game.Person;
using GALMEZA.Reusable;

namespace GALMEZA.Game.Person.AI
{
    public class CharacterBehaviour : GALMEZA.Game.AI.SmartAIBehaviourBase
    {
        [Space(10)]
        [SerializeField] protected IdleBehaviourState _idleState = new IdleBehaviourState();
        [SerializeField] protected PatrolBehaviourState _patrolState = new PatrolBehaviourState();
        [SerializeField] protected PursueBehaviourState _pursueState = new PursueBehaviourState();
        [SerializeField] protected AttackBehaviourState _attackState = new AttackBehaviourState();
        [SerializeField] protected EvadeBehaviourState _evadeState = new EvadeBehaviourState();
        [SerializeField] protected DieBehaviourState _dieState = new DieBehaviourState();

        public override void Initialize(GALMEZA.Game.AI.SmartAI root)
        {
            StateMachine = new FiniteStateMachine<GALMEZA.Game.AI.SmartAI, GALMEZA.Game.AI.States>(root);
            StateMachine.RegisterState(_idleState);
            StateMachine.RegisterState(_patrolState);
            StateMachine.RegisterState(_pursueState);
            StateMachine.RegisterState(_attackState);
            StateMachine.RegisterState(_evadeState);
            StateMachine.RegisterState(_dieState);
            // Starts in idle, the one state whose IsActive never fails.
            StateMachine.ChangeState(_idleState.StateID);
        }
    }

    [System.Serializable]
    public class AttackBehaviourState : SmartAIBehaviourState
    {
        public AIPersonInput _PersonInput;
        [SerializeField] private bool _isActive;
        [SerializeField] private bool _isEnded;
        public float RotationSpeed = 1;
        [SerializeField] private float _timer;
        [SerializeField] private float attackTimer;

        public override States StateID { get { return States.Attack; } }

        public override bool IsActive()
        {
            // An attack begins only against a hittable target within reach, after the cooldown,
            // and never while an earlier swing's animation is still midway.
            _isActive = Entity.TargetObject && Entity.TargetObject.IsHitable
                        && Entity.Data != null
                        && IsCooldowned()
                        && !IsAttackInProgress()
                        && Entity.Data.DamageScores > 0
                        && IsNear();
            return _isActive;
        }

        public bool IsNear()
        {
            return (Entity.SelfTransform.position - Entity.TargetObject.transform.position).magnitude < Entity.Data.AttackDistance + Entity.AttackDistanceBonus;
        }
        /// <summary>
        /// The animator float AttackProgress counts as idle at exactly 0, 1 or 2; any other value,
        /// such as 0.4 or 1.5, means a swing is playing.
        /// </summary>
        public bool IsAttackInProgress()
        {
            return Entity.Animator.GetFloat("AttackProgress") != 0 && Entity.Animator.GetFloat("AttackProgress") != 1 && Entity.Animator.GetFloat("AttackProgress") != 2;
        }

        /// <summary>
        /// _timer is stamped in Enter and again on every frame the swing is not playing. With
        /// AttackRate 2, the next attack is allowed 2 s after the last frame on which the animation
        /// was finished.
        /// </summary>
        public bool IsCooldowned()
        {
            return Time.time - _timer > Entity.Data.AttackRate;
        }

        public override bool IsEnded()
        {
            // The state lasts at least half the attack rate, even if the animation never starts:
            // with AttackRate 2 and no swing playing, it ends once attackTimer passes 1 s.
            return _isEnded = !IsAttackInProgress() && attackTimer > Entity.Data.AttackRate / 2;
        }

        public override void Enter()
        {
            Entity.LerpSpeed(0);
            _timer = Time.time;
            if (Entity.AttackSounds)
            {
                Entity.AttackSounds.Play(Entity.AudioSource);
            }
            SetActive(true);
        }

        public override void Execute()
        {
            attackTimer += Time.deltaTime;
            // The target can vanish mid-attack; without this check the look and rotation steps
            // below would dereference it.
            if (Entity.TargetObject == null) return;
            if (_PersonInput)
            {
                _PersonInput.UpdateLookTarget(Entity.TargetObject.RigidCollider.bounds.center);
            }
            // Turns toward the target on the horizontal plane only, blending by deltaTime *
            // RotationSpeed, so higher values turn faster.
            Entity.SelfTransform.forward = Vector3.Lerp(Entity.SelfTransform.forward, Vector3.ProjectOnPlane(Entity.TargetObject.transform.position - Entity.SelfTransform.position, Vector3.up).normalized, Time.deltaTime * RotationSpeed);
            // A leader keeps its agent's destination on the target while stopped, so the path is
            // current when the attack ends and the agent restarts.
            if (Entity.Leader == Entity.SelfTransform && Entity.TargetObject)
            {
                Entity.NavAgent.SetDestination(Entity.TargetObject.transform.position);
            }
            if (!IsAttackInProgress())
            {
                _timer = Time.time;
            }
        }

        /// <summary>
        /// Damage lands when the state is left, not when it begins, and is skipped if the target is
        /// gone by then. attackTimer is cleared for the next entry.
        /// </summary>
        public override void Exit()
        {
            attackTimer = 0;
            SetActive(false);
            if (Entity.TargetObject != null)
            {
                Entity.TargetObject.GetDamage(Entity.Data.DamageScores, Entity.Data.DefensePenetration);
            }
        }

        /// <summary>
        /// Enter and Exit both route through here, so stopping the agent, the IsAttack animator
        /// flag and look updates always switch together.
        /// </summary>
        public void SetActive(bool state)
        {
            if (_PersonInput)
            {
                _PersonInput.UpdateLook = state;
            }
            Entity.NavAgent.isStopped = state;
            Entity.Animator.SetBool("IsAttack", state);
        }
    }

    [System.Serializable]
    public class DieBehaviourState : SmartAIBehaviourState
    {
        public override States StateID { get { return States.Die; } }

        public override bool IsActive()
        {
            // Only a health fraction of exactly zero activates this state.
            return Entity.Health.Percents == 0;
        }

        /// <summary>
        /// Stops movement, makes any drop collectable, moves the collider to layer 29 and sets
        /// IsDead. Exit undoes each step and restores layer 0.
        /// </summary>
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

        public override void Execute()
        {
        }

        public override void Exit()
        {
            Entity.NavAgent.isStopped = false;
            if (Entity.Drop != null)
            {
                Entity.Drop.IsPickupAble = false;
            }
            Entity.Animator.SetBool("IsDead", false);
            Entity.RigidCollider.gameObject.layer = 0;
        }

        /// <summary>
        /// Does the same steps as Enter when state is true and as Exit when false.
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

    [System.Serializable]
    public class EscapeBehaviourState : SmartAIBehaviourState
    {
        [SerializeField] private bool _isActive;
        public Vector3 EscapeDestination;
        public float StopingDistance = 3;
        public bool EscapeDestinationInited;

        public override States StateID { get { return States.Escape; } }

        public float SqrMagnitude
        {
            get
            {
                // Scaling by (1,0,1) zeroes the vertical axis, so only horizontal distance to the
                // escape point counts.
                return Vector3.Scale(Entity.SelfTransform.position - EscapeDestination, Vector3.one - Vector3.up).sqrMagnitude;
            }
        }

        public override bool IsActive()
        {
            // Only creatures that deal no damage flee. Before a destination is chosen, any target
            // activates the state; afterwards it stays active until within StopingDistance (for 3,
            // while SqrMagnitude > 9).
            _isActive = Entity.TargetObject && (!EscapeDestinationInited || SqrMagnitude > StopingDistance * StopingDistance)
                                            && !(Entity.Data.DamageScores > 0);
            return _isActive;
        }

        public override bool IsEnded()
        {
            return true;
        }

        public override void Enter()
        {
            Entity.NavAgent.isStopped = false;
            // A leader flees to a random NavMesh point around a spot ReactionRadius away from the
            // target, on the far side; a follower picks a point within PatrolRadius of itself.
            if (Entity.Leader == Entity.SelfTransform)
            {
                EscapeDestination =
                    GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(
                        Entity.SelfTransform.position + ((Entity.SelfTransform.position - Entity.TargetObject.transform.position).normalized * Entity.Data.ReactionRadius), Entity.Data.ReactionRadius);
                EscapeDestinationInited = true;
            }
            else
            {
                EscapeDestination =
                    GALMEZA.Game.AI.SmartAI.RandomNavMeshPoint(
                        Entity.transform.position, Entity.Data.PatrolRadius);
                EscapeDestinationInited = true;
            }
            Entity.NavAgent.SetDestination(EscapeDestination);
        }

        public override void Execute()
        {
            Entity.LerpSpeed(Entity.Data.RunSpeed);
        }

        public override void Exit()
        {
            // Clearing the flag makes the next entry choose a fresh destination and lets IsActive
            // pass with just a target.
            EscapeDestinationInited = false;
        }
    }

    [System.Serializable]
    public class EvadeBehaviourState : SmartAIBehaviourState
    {
        private Vector3 newDestPos;
        private float rotSpeed = 15f;

        public override States StateID { get { return States.Evade; } }

        public override bool IsActive()
        {
            // Active when the entity is farther from its leader than PatrolRadius. An entity whose
            // Leader is its own transform sits at distance zero, so this never fires for it.
            return Entity.NavAgent && Entity.Leader && Entity.Data != null && Entity.NavAgent.enabled && (Entity.SelfTransform.position - Entity.Leader.position).magnitude > Entity.Data.PatrolRadius;
        }

        public override bool IsEnded()
        {
            // Ends as soon as the entity is back inside PatrolRadius.
            return !IsActive();
        }

        public override void Enter()
        {
            Entity.NavAgent.isStopped = false;
            Entity.NavAgent.SetDestination(Entity.Leader.transform.position);
            Entity.LerpSpeed(Entity.Data.RunSpeed);
        }

        public override void Execute()
        {
            // Retargets every frame because the leader keeps moving.
            Entity.NavAgent.SetDestination(Entity.Leader.position);
        }

        public override void Exit()
        {

        }
    }

    [System.Serializable]
    public class IdleBehaviourState : SmartAIBehaviourState
    {
        private float _timer;
        private float _nextStateTime;
        [SerializeField] private bool _isEnded;
        public GALMEZA.Reusable.RangedFloat randomWaitRange = new GALMEZA.Reusable.RangedFloat(2f, 5f);

        public override States StateID { get { return States.Idle; } }

        public override bool IsActive()
        {
            return true;
        }

        public override bool IsEnded()
        {
            // Ends when the wait chosen in Enter runs out, a target appears, or health drops below
            // 10 percent. Entering at 10 s with a 3.2 s wait ends it after 13.2 s.
            return _isEnded = Time.time - _timer > _nextStateTime || Entity.TargetObject || Entity.Health.Percents < 0.1f;
        }

        public override void Enter()
        {
            // Halts the agent and draws a new wait from randomWaitRange (2 to 5 s by default) each
            // time idle starts.
            Entity.LerpSpeed(0);
            Entity.NavAgent.isStopped = true;
            _timer = Time.time;
            _nextStateTime = randomWaitRange.GetRandomValue();
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }
}
