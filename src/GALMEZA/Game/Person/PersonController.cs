/*
 * The player's first-person character. PersonInput hands it the move and look input each frame;
 * it moves the CharacterController body (walk, run, crouch, crawl, swim, fly) and keeps where the
 * player looks. Its sub-modules are the ones its callers name: moving, flying, _swiming,
 * _targetManager (the look target), _firstPersonCamera and aimIk. No IK is solved here: the IK
 * switches and weights are kept for the animator. Its Speed (ISpeed) is the factor of the move
 * speeds, 1 unless a power-up raises it.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.Person
{
    public class PersonController : MonoBehaviour, GALMEZA.Interfaces.Survival.ISpeed
    {
        public bool DoLookIk = true;
        public bool DoHandsIk = true;
        public Animator _animator;
        public CharacterController Cc;

        public AimIk aimIk = new AimIk();
        public Moving moving = new Moving();
        public Flying flying = new Flying();
        public Swiming _swiming = new Swiming();
        public TargetManager _targetManager = new TargetManager();
        public FirstPersonCamera _firstPersonCamera = new FirstPersonCamera();
        [SerializeField] GALMEZA.Reusable.RangedFloatValue _speed = new GALMEZA.Reusable.RangedFloatValue(0, 10, 1);

        public GALMEZA.Reusable.RangedFloatValue Speed { get { return _speed; } }

        void Awake()
        {
            if (!Cc)
                Cc = GetComponent<CharacterController>();
            if (!Cc)
                Cc = gameObject.AddComponent<CharacterController>();
            if (!_animator)
                _animator = GetComponentInChildren<Animator>();
            if (!_firstPersonCamera._cameraTransform)
            {
                var cam = GetComponentInChildren<Camera>();
                _firstPersonCamera._cameraTransform = cam ? cam.transform : transform;
            }
            if (!_targetManager._targetRoot)
                _targetManager._targetRoot = _firstPersonCamera._cameraTransform;
            _targetManager._targetRotation = new Vector3(0, transform.eulerAngles.y, 0);
        }

        /// <summary>Turns the look target by the look input (degrees).</summary>
        public void Look(Vector2 delta)
        {
            _targetManager._targetRotation.x -= delta.y;
            _targetManager._targetRotation.y += delta.x;
        }

        /// <summary>Moves the body by the stick input (x right, y forward) at the speed of the move state.</summary>
        public void Move(Vector2 input, PersonInput.PersonMoveState state)
        {
            _swiming.Check(transform.position + Cc.center, _firstPersonCamera._cameraTransform.position);

            if (!Cc.enabled)
                return;

            Vector3 local = new Vector3(input.x, 0, input.y);
            if (local.sqrMagnitude > 1)
                local = local.normalized;

            if (flying.Enabled || _swiming.Enabled)
            {
                moving.FallSpeed = 0;
                float speed = flying.Enabled ? flying.Speed : moving.GetSpeed(state) * _speed.CurrentValue;
                Cc.Move(Quaternion.Euler(_targetManager._targetRotation.x, _targetManager._targetRotation.y, 0) * local * speed * Time.deltaTime);
                return;
            }

            moving.FallSpeed = Cc.isGrounded ? 0 : moving.FallSpeed + Physics.gravity.y * Time.deltaTime;
            Vector3 motion = transform.rotation * local * moving.GetSpeed(state) * _speed.CurrentValue;
            motion.y = moving.FallSpeed;
            Cc.Move(motion * Time.deltaTime);
        }

        void LateUpdate()
        {
            if (moving.EnableAdditiveRotate && _targetManager._targetRoot != transform)
                transform.rotation = Quaternion.Euler(0, _targetManager._targetRotation.y, 0);
            _targetManager.Apply();
        }

        [Serializable]
        public class Moving
        {
            /// <summary>The body turns with the look target.</summary>
            public bool EnableAdditiveRotate = true;
            public float WalkSpeed = 3f, RunSpeed = 6f, CrouchSpeed = 1.5f, LaySpeed = 0.7f, SwimSpeed = 2f;
            [NonSerialized] public float FallSpeed;

            public float GetSpeed(PersonInput.PersonMoveState state)
            {
                switch (state)
                {
                    case PersonInput.PersonMoveState.Dead: return 0;
                    case PersonInput.PersonMoveState.Lay: return LaySpeed;
                    case PersonInput.PersonMoveState.Crouch: return CrouchSpeed;
                    case PersonInput.PersonMoveState.Run: return RunSpeed;
                    case PersonInput.PersonMoveState.Swim: return SwimSpeed;
                    default: return WalkSpeed;
                }
            }
        }

        /// <summary>Free flight along the look direction, without gravity.</summary>
        [Serializable]
        public class Flying
        {
            public bool Enabled;
            public float Speed = 10f;
        }

        /// <summary>Where the player looks: pitch (x) and yaw (y) in degrees, applied to the target root.</summary>
        [Serializable]
        public class TargetManager
        {
            public Transform _targetRoot;
            public Vector3 _targetRotation;
            /// <summary>Keeps the yaw within MinY..MaxY (the player lying in the opening cutscene).</summary>
            public bool EnableYClamp;
            public float MinX = -80f, MaxX = 80f, MinY = -60f, MaxY = 60f;

            /// <summary>Turns the look a step (0..1 of the rest) toward target; returns the angle still left.</summary>
            public float LookAt(Vector3 target, float step)
            {
                Vector3 wanted = Quaternion.LookRotation(target - _targetRoot.position).eulerAngles;
                step = Mathf.Clamp01(step);
                _targetRotation.x += Mathf.DeltaAngle(_targetRotation.x, wanted.x) * step;
                _targetRotation.y += Mathf.DeltaAngle(_targetRotation.y, wanted.y) * step;
                Apply();
                return Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(_targetRotation.x, wanted.x)), Mathf.Abs(Mathf.DeltaAngle(_targetRotation.y, wanted.y)));
            }

            public void Apply()
            {
                _targetRotation.x = Mathf.Clamp(Mathf.DeltaAngle(0, _targetRotation.x), MinX, MaxX);
                if (EnableYClamp)
                    _targetRotation.y = Mathf.Clamp(Mathf.DeltaAngle(0, _targetRotation.y), MinY, MaxY);
                if (_targetRoot)
                    _targetRoot.rotation = Quaternion.Euler(_targetRotation.x, _targetRotation.y, 0);
            }
        }

        [Serializable]
        public class FirstPersonCamera
        {
            public Transform _cameraTransform;
        }

        /// <summary>The hands' aim weight (the opening cutscene fades it to put a hand on the chest).</summary>
        [Serializable]
        public class AimIk
        {
            public bool UseWeight;
            public float Weight;
        }
    }
}
