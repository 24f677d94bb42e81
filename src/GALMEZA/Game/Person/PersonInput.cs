/*
 * The player root. Each frame it reads the on-screen stick (CnControls "Horizontal"/"Vertical")
 * and the touch pad ("Screen Touch X"/"Screen Touch Y"), picks the move state and drives its
 * PersonController. Run and crouch come from UserControl; ForceState overrides the state (the
 * opening cutscene lays the player down, then lets it crawl) until it is set back to None.
 */
using CnControls;
using UnityEngine;

namespace GALMEZA.Game.Person
{
    public class PersonInput : SingletonMonoBehaviour<PersonInput>
    {
        public enum PersonMoveState { None, Dead, Lay, Crouch, Run, Swim }

        public PersonController _controller;
        public PersonMoveState _moveState;
        [Range(0, 50)] public float LookSensitivity = 3;

        PersonMoveState _forceState;
        bool _run;
        bool _crouch;

        public PersonMoveState ForceState { set { _forceState = value; } }
        public float HorizontalInput { get; private set; }
        public float VerticalInput { get; private set; }

        protected override void OnAwake()
        {
            if (!_controller)
                _controller = GetComponent<PersonController>();
            if (AutoSingletonMonoBehaviour<SettingsController>.HasInstance)
                LookSensitivity = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.Sensitivity;
        }

        void OnEnable()
        {
            UserControl.onSetRun += SetRun;
            UserControl.onSetCrouch += SetCrouch;
        }

        void OnDisable()
        {
            UserControl.onSetRun -= SetRun;
            UserControl.onSetCrouch -= SetCrouch;
        }

        void SetRun(bool state) { _run = state; }
        void SetCrouch(bool state) { _crouch = state; }

        void Update()
        {
            HorizontalInput = CnInputManager.GetAxis("Horizontal");
            VerticalInput = CnInputManager.GetAxis("Vertical");

            if (_forceState != PersonMoveState.None)
                _moveState = _forceState;
            else if (_controller._swiming.Enabled)
                _moveState = PersonMoveState.Swim;
            else if (_run)
                _moveState = PersonMoveState.Run;
            else if (_crouch)
                _moveState = PersonMoveState.Crouch;
            else
                _moveState = PersonMoveState.None;

            float look = LookSensitivity * Time.deltaTime;
            _controller.Look(new Vector2(CnInputManager.GetAxis("Screen Touch X") * look, CnInputManager.GetAxis("Screen Touch Y") * look));
            _controller.Move(new Vector2(HorizontalInput, VerticalInput), _moveState);
        }
    }
}
