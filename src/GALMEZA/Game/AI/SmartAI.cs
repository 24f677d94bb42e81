/*
 * An animal or NPC. An EnvironmentObject (health from its balance row, drop, damage)
 * that owns a SmartAIBehaviourBase (AnimalBehaviour or CharacterBehaviour) on the same object.
 * Start initializes the behaviour; each frame the AI takes the player as its target while the
 * player is within ReactionRadius, eases its NavMeshAgent toward the speed the states ask for, and
 * runs the behaviour's state machine. At zero health the body stays as the drop to loot (the die
 * state makes it pickable). It saves and restores itself as a SmartAISaveData row of the game
 * database on the save controller's save and load, and reads it again when it starts in a continued game (a streamed
 * scene starts after the save's load).
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable.Scriptable;
using Random = UnityEngine.Random;

namespace GALMEZA.Game.AI
{
    public class SmartAI : EnvironmentObject
    {
        /// <summary>
        /// Per-animal values, tuned in the inspector (an NPC's weapon overwrites the damage ones).
        /// </summary>
        [Serializable]
        public class SmartAIData
        {
            public int DamageScores = 10;
            /// <summary>-1 ignores the target's defence, as in GetDamage.</summary>
            public int DefensePenetration = -1;
            public float AttackDistance = 2f;
            public float AttackRate = 2f;
            public float WalkSpeed = 2f;
            public float RunSpeed = 6f;
            public float PatrolRadius = 10f;
            public float GroupPatrolRadius = 20f;
            public float ReactionRadius = 15f;
        }

        public SmartAIData Data = new SmartAIData();

        public float AttackDistanceBonus;

        /// <summary>
        /// Object the group's leader patrols around; none for a lone animal.
        /// </summary>
        public Transform Group;

        public AudioEvent AttackSounds;

        /// <summary>
        /// How fast the agent's speed follows LerpSpeed, per second.
        /// </summary>
        public float SpeedLerpRate = 5f;

        [SerializeField]
        private Transform _leader;

        [SerializeField]
        private SmartAIBehaviourBase _behaviour;

        private float _targetSpeed;
        private Transform _selfTransform;
        private Animator _animator;
        private NavMeshAgent _navAgent;
        private SmartAITame _smartAiTame;
        private InstanceSave _instanceSave;

        public EnvironmentObject TargetObject { get; set; }

        public Transform SelfTransform => _selfTransform ? _selfTransform : (_selfTransform = transform);

        /// <summary>
        /// The one this AI follows; itself when it leads (or is alone).
        /// </summary>
        public Transform Leader
        {
            get => _leader ? _leader : SelfTransform;
            set => _leader = value;
        }

        public Animator Animator => _animator ? _animator : (_animator = GetComponentInChildren<Animator>());

        public NavMeshAgent NavAgent => _navAgent ? _navAgent : (_navAgent = GetComponent<NavMeshAgent>());

        public SmartAITame SmartAiTame => _smartAiTame ? _smartAiTame : (_smartAiTame = GetComponent<SmartAITame>());

        public InstanceSave InstanceSave
        {
            get
            {
                if (!_instanceSave)
                {
                    _instanceSave = GetComponent<InstanceSave>();
                }
                if (!_instanceSave)
                {
                    _instanceSave = gameObject.AddComponent<InstanceSave>();
                }
                return _instanceSave;
            }
        }

        public void LerpSpeed(float speed)
        {
            _targetSpeed = speed;
        }

        /// <summary>
        /// A point on the navmesh around center within radius (on the ground plane); with
        /// isValid, the first of a few tries it accepts, else center.
        /// </summary>
        public static Vector3 RandomNavMeshPoint(Vector3 center, float radius, Predicate<Vector3> isValid = null)
        {
            for (int i = 0; i < 10; i++)
            {
                Vector3 point = center + Vector3.ProjectOnPlane(Random.insideUnitSphere * radius, Vector3.up);
                NavMeshHit hit;
                if (NavMesh.SamplePosition(point, out hit, radius, NavMesh.AllAreas) && (isValid == null || isValid(hit.position)))
                {
                    return hit.position;
                }
            }
            return center;
        }

        public override void Start()
        {
            base.Start();
            if (!GlobalGameManager.IsNewGame) Load(SaveController.GlobalSaveId);

            if (!_behaviour)
            {
                _behaviour = GetComponent<SmartAIBehaviourBase>();
            }
            _behaviour.Initialize(this);
        }

        private void OnEnable()
        {
            SaveController.OnSave += Save;
            SaveController.OnLoad += Load;
        }

        private void OnDisable()
        {
            SaveController.OnSave -= Save;
            SaveController.OnLoad -= Load;
        }

        private void Update()
        {
            FindTarget();

            if (NavAgent)
            {
                NavAgent.speed = Mathf.Lerp(NavAgent.speed, _targetSpeed, Mathf.Clamp01(Time.deltaTime * SpeedLerpRate));
            }

            if (_behaviour)
            {
                _behaviour.UpdateStateMachine();
            }
        }

        /// <summary>
        /// The player is the target while alive, within ReactionRadius and not this AI's leader.
        /// </summary>
        private void FindTarget()
        {
            PlayerStats player = PlayerStats.Instance;
            bool inReach = player && player.IsHitable && Data != null && Leader.root != player.transform.root
                && (player.transform.position - SelfTransform.position).magnitude <= Data.ReactionRadius;
            TargetObject = inReach ? player : null;
        }

        /// <summary>
        /// The body stays as the drop to loot; DropBase.Use despawns it.
        /// </summary>
        public override bool Destroy()
        {
            return false;
        }

        private void Save(int saveId)
        {
            SmartAISaveData row = new SmartAISaveData(this);
            var table = DataBaseManager.GameDataBase.GetCachedTableOrCreate<SmartAISaveData>();
            table.RemoveAll(x => x.HandlerId == row.HandlerId);
            table.Add(row);
            DataBaseManager.GameDataBase.Write(new[] { row });
        }

        private void Load(int saveId)
        {
            SmartAISaveData row = DataBaseManager.GameDataBase.GetRecord<SmartAISaveData>(x => x.HandlerId == InstanceSave.HandlerId);
            if (row != null)
            {
                row.SetSnapshot(this);
            }
        }
    }
}
