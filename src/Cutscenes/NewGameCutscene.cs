/*
 * Runs the first-play tutorial as one coroutine: it poses the character, hides the game controls,
 * loads the helper interface, then waits in turn for look input, for walking to the chest, for the
 * hand to reach the chest and for the use button. Each phase reports a helper event and shows only
 * the controls it needs. At the end Complete saves the tutorial flag, replaces the cutscene
 * character with a spawned player at the same position, rotation and view angle, and raises
 * OnComplete. PresetCharacter must run before the coroutine and RevertCharacter restores the same
 * settings afterwards.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using CnControls;
using Game.UI;
using HelperSystem;
using HelperSystem.Actions;
using GALMEZA.Game.Person;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Cutscenes
{
    public class NewGameCutscene : AbstractCutscene
    {
        

        public const string TUTORIAL_KEY = "TUTORIAL_DONE";
        

        public static bool IsDone
        {
            // The flag is the presence of the key; the stored value is never read, and setting
            // false deletes the key.
            get { return PlayerPrefs.HasKey(TUTORIAL_KEY); }
            set { if (value) PlayerPrefs.SetString(TUTORIAL_KEY, "true"); else PlayerPrefs.DeleteKey(TUTORIAL_KEY); }
        }
        
        
        
        
        
        
        
        
        public GameObject character;
        public GameObject head;
        public Transform characterRoot;
        public Animator Animator;
        public PersonController PersonController;
        private bool _cachedHelperState;


        [SerializeField] private Player_Scr _cutscenePlayer;
        [SerializeField] private Transform _chestPlayerPos;
        [SerializeField] private Transform _lookTarget;
        [SerializeField] private GameItems.DropBase _fakeChestWithLoot;
        [SerializeField] private GameObject _fakeCanvas;
        [SerializeField] private Image _background;

        private GameObject _gamePlayer;
        [SerializeField]
        private Camera _helperCamera;
        [SerializeField] private Transform _defaultDot;


        private bool _waitForTutorComplete = true;

        [SerializeField] private float _distanceToChest = 2;
        float _moveTimer;

        // Use this for initialization
        void Start()

        {
            // Falls back to the controller of the existing input singleton when none was assigned.
            if (PersonController ==null&&PersonInput.HasInstance)
            {
                PersonController = PersonInput.Instance._controller;
            }
            
            if (DayCycleManager.Instance)
            {
                // Sets the day cycle to 0.3 of its range before the cutscene starts.
                DayCycleManager.Instance.DayCycle.Percents = 0.3f;
            }
            // The cutscene starts as soon as the object starts.
            Run();
        }

        public Vector3 GetPlayerPosition()
        {
            // Reads the position of the cutscene player's animator transform, not of
            // PersonController.
            return _cutscenePlayer.anim.transform.position;
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public void PresetCharacter()
        {

            character.transform.position = characterRoot.position;
            // Layer 1 is turned off here and faded back in for the chest phase by MainCoroutine.
            Animator.SetLayerWeight(1, 0);

            PersonInput.Instance.ForceState = PersonInput.PersonMoveState.Dead;

            PersonController.aimIk.UseWeight = true;
            // Aim IK begins at weight 0 so PutHandOnChest can fade it in from zero.
            PersonController.aimIk.Weight = 0;
            PersonController.DoLookIk = false;
            PersonController.moving.EnableAdditiveRotate = false;
            PersonController._targetManager.EnableYClamp = true;
        }

        public void RevertCharacter()
        {
            // Undoes each setting of PresetCharacter, leaving aim IK at weight 0 and the move
            // state unforced.
            Animator.SetLayerWeight(1, 1);
            PersonInput.Instance.ForceState = PersonInput.PersonMoveState.None;
            PersonController.aimIk.UseWeight = true;
            PersonController.aimIk.Weight = 0;
            PersonController.DoLookIk = true;
            PersonController.moving.EnableAdditiveRotate = true;
            PersonController._targetManager.EnableYClamp = false;
        }

        public void SetDefaultCanvas()
        {
            
            // Reports the last tutorial phase, then shows every control hidden during the
            // tutorial, with the joystick hiding on release again.
            AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase4);
            // Assumes a GameCanvasUIController is registered; otherwise the cast gives null and
            // the next lines throw.
            GameCanvasUIController gameCanvas =  GameUIManager.Instance.UIControllers.FirstOrDefault(x => x is GameCanvasUIController) as GameCanvasUIController;
            gameCanvas.Hud.SetActive(true);
            gameCanvas.UserControlls.gameObject.SetActive(true);
            gameCanvas.UserControlls.Joystick.gameObject.SetActive(true);
            gameCanvas.UserControlls.Joystick.HideOnRelease = true;
            gameCanvas.UserControlls.TouchPad.SetActive(true);
            gameCanvas.UserControlls.AttackPanel.SetActive(true);

            gameCanvas.UserControlls.UseButton.SetActive(true);
        }

        public override void Run()
        {
            PresetCharacter();

            _mainIE = MainCoroutine();
            // The IEnumerator is kept in _mainIE rather than started anonymously.
            StartCoroutine(_mainIE);
        }

        private IEnumerator _mainIE;
        public override void Run(object data)
        {
        }

        public override void Stop(bool callComplete)
        {
        }

        IEnumerator MainCoroutine()
        {

            LocationManager_v2.instance.player = PersonController.transform;
            // The chest cannot be picked up until the hand reaches it later in the sequence.
            _fakeChestWithLoot.IsPickupAble = false;

           

            GoogleAnalyticsService.SendEvent("Game", "Tutorial", "1");
            // Switches to the gameplay UI but hides the HUD, joystick, attack panel and use
            // button; the joystick does not hide on release during the tutorial.
            GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay);//goto gamepy UI controller
            GameCanvasUIController gameCanvas =  GameUIManager.Instance.UIControllers.FirstOrDefault(x => x is GameCanvasUIController) as GameCanvasUIController;
            gameCanvas.Hud.SetActive(false);
            gameCanvas.UserControlls.gameObject.SetActive(true);
            gameCanvas.UserControlls.Joystick.gameObject.SetActive(false);
            gameCanvas.UserControlls.Joystick.HideOnRelease = false;
            gameCanvas.UserControlls.AttackPanel.SetActive(false);
            gameCanvas.UserControlls.UseButton.SetActive(false);
  

          
            // The helper scene has to be loaded before the tutorial phases report events to
            // HelperController.
            yield return LoadHelper();
            // The fake canvas and a hidden head cover the background fade and are removed after
            // it.
            SetFakeCanvasState(true);
            head.SetActive(false);
            yield return GALMEZA.Patterns.Base.AlphaFade(this._background , -1);
            
            SetFakeCanvasState(false);
           
            yield return LookTutorial();
            
            // The joystick comes back only for the walking phase.
            PersonInput.Instance.ForceState = PersonInput.PersonMoveState.Lay;
            gameCanvas.UserControlls.Joystick.gameObject.SetActive(true);
            
            GoogleAnalyticsService.SendEvent("Game", "Tutorial", "2");
            yield return MovementTutorial();

            Animator.SetInteger("WeaponArmed", -1);
            
            PersonInput.Instance.ForceState = PersonInput.PersonMoveState.Crouch;

            gameCanvas.UserControlls.SetActivePanels( false);
            // The position correction and look-at run alongside the hand animation and are not
            // awaited.
            StartCoroutine(CorrectPlayerPos());
            StartCoroutine(LookAtChest());
            Animator.SetLayerWeight(1,1);
            yield return PutHandOnChest();
            // Only after the hand is on the chest can it be picked up, and only the use button
            // stays visible.
            _fakeChestWithLoot.IsPickupAble = true;

            gameCanvas.UserControlls.TouchPad.SetActive(false);
            gameCanvas.UserControlls.Joystick.gameObject.SetActive(false);

            gameCanvas.UserControlls.UseButton.SetActive(true);
            
            GoogleAnalyticsService.SendEvent("Game", "Tutorial", 3);
            yield return OpenTutorial();
            // After use the hand is withdrawn, layer 1 and the weapon parameter are reset, and the
            // normal controls and character settings come back before Complete.
            yield return RemoveHandOnChest();
            Animator.SetLayerWeight(1,0);
            Animator.SetInteger("WeaponArmed", 0);
            PersonInput.Instance.ForceState = PersonInput.PersonMoveState.Run;
            SetDefaultCanvas();
            RevertCharacter();
            Complete();
        }


        IEnumerator LookAtChest()
        {
            print("LookAtChest");
           
            
            // Calls LookAt each frame with a step of three times the frame time until it returns 1
            // or less.
            while (PersonController._targetManager.LookAt(_lookTarget.position, Time.deltaTime * 3)>1)
            {


                yield return null;
            }
        }

        IEnumerator LookTutorial()
        {
            print("LookTutorial");
            AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase2);
            float total = 0;
            // Adds the absolute touch movement on both axes, scaled by frame time, until it
            // reaches 10. Example: holding an X axis of 1 with no Y input takes about 10 seconds.
            while (total<10)
            {
                total += Mathf.Abs(CnInputManager.GetAxis("Screen Touch X") * Time.deltaTime);
                total += Mathf.Abs(CnInputManager.GetAxis("Screen Touch Y") * Time.deltaTime);
                
                
                yield return null;
            }
        }

        IEnumerator MovementTutorial()
        {
            print("Movement Update");
            AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase1);

            // Ends once the player is within about 0.32 units of the chest spot, since the squared
            // distance must be under 0.1.
            while (!IsMovementTutorComplete())
            {
                // Multiplying by (1,0,1) drops the height difference, so the character faces the
                // chest spot horizontally while the player walks it there.
                PersonController.transform.forward = Vector3.Scale((_chestPlayerPos.transform.position - PersonController.transform.position), (Vector3.one - Vector3.up));
                Debug.DrawRay(PersonController.transform.position,_chestPlayerPos.transform.position - PersonController.transform.position, Color.red );
                yield return null;
            }
        }

        IEnumerator CorrectPlayerPos()
        {
            // Closes the remaining gap left by MovementTutorial by moving a share of three times
            // the frame time toward the spot each frame, until within 0.1 units.
            while ((PersonController.transform.position - _chestPlayerPos.position).magnitude>0.1f)
            {
                PersonController.transform.position = Vector3.Lerp(PersonController.transform.position, _chestPlayerPos.position, Time.deltaTime*3);
                yield return null;
            }
        }

        private bool IsMovementTutorComplete()
        {
            return Vector3.SqrMagnitude(_chestPlayerPos.transform.position - PersonController.transform.position) < 0.1f;
        }
        private bool IsLookTutorComplete()
        {
            return !_waitForTutorComplete;
        }
        private void SetFakeCanvasState(bool isActive)
        {
            _fakeCanvas.SetActive(isActive);
        }

        private IEnumerator PlayerComesFromWater()
        {
            // Walks the cutscene player forward for 5 seconds, triggers Up twice with a switch to
            // the first-person camera between them, then eases movement toward 0 over 2 seconds.
            _cutscenePlayer.Move(1f);
            yield return new WaitForSeconds(5f);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            yield return new WaitForSeconds(3f);
            _cutscenePlayer.SetCameraPoint(Player_Scr.CameraPointType.FPS);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);

            yield return SlowDownMovement(2,0);
            _cutscenePlayer.SetCameraSpeed(10);
        }

        IEnumerator PutHandOnChest()
        {
            while (PersonController.aimIk.Weight<1)
            {
                // Lerping toward 1.2 instead of 1 lets the weight pass 1 in finite time; it is
                // then clamped to exactly 1. Example: from 0 with a frame time of 0.02 the first
                // step gives 0.024.
                PersonController.aimIk.Weight = Mathf.Lerp(PersonController.aimIk.Weight, 1.2f, Time.deltaTime);
                yield return null;
            }

            PersonController.aimIk.Weight = 1;
        }
        IEnumerator RemoveHandOnChest()
        {
            print("RemoveHandOnChest");
            while (PersonController.aimIk.Weight>0)
            {
                // Same overshoot in reverse, toward -0.2, and the animator layer 1 weight fades
                // with the IK weight before both are set to exactly 0.
                PersonController.aimIk.Weight = Mathf.Lerp(PersonController.aimIk.Weight, -.2f, Time.deltaTime);
                Animator.SetLayerWeight(1,PersonController.aimIk.Weight);
                yield return null;
            }

            PersonController.aimIk.Weight = 0;
        }

        IEnumerator OpenTutorial()
        {
            AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase3);
            // The use handler removes itself after one call; the wait ends only when
            // ActionTutorialPhase3._isUseClicked turns true.
            UserControl.onUse += UserControl_onUse;
            yield return  new WaitUntil(()=>ActionTutorialPhase3._isUseClicked);
        }

        private void OnDestroy()
        {
            // Removes the handler in case the object is destroyed before the use button was
            // pressed.
            UserControl.onUse -= UserControl_onUse;
        }

        private void UserControl_onUse()
        {

            
            UserControl.onUse -= UserControl_onUse;
            // Uses the chest's interaction, if it has one, and then opens the inventory UI.
            var interaction = _fakeChestWithLoot.GetComponent<GALMEZA.Game.Interact.IInteractable>();
            if (interaction != null)
            {
                interaction.Use();
            }
            GameUIManager.Instance.SetActiveController(ControllerNames.Inventory);
        }

        IEnumerator SlowDownMovement(float time, float targetValue)
        {
            // For the given seconds, each frame eases the animator's current Vert value toward the
            // target by the frame time and feeds it to Move.
            _moveTimer = Time.time;
            while (Time.time - _moveTimer<time)
            {
                var value = Mathf.Lerp(_cutscenePlayer.anim.GetFloat("Vert"), targetValue, Time.deltaTime);
                _cutscenePlayer.Move(value);
                yield return null;
            }
        }

        protected override void Complete()
        {
            
            // Position, rotation and view angle are read before the character is destroyed so the
            // spawned player takes them over.
            IsDone = true;
            Vector3 angle = PersonController._targetManager._targetRotation;
            Vector3 pos = PersonController.transform.position;
            Quaternion rot = PersonController.transform.rotation;
            Destroy(character);

            // The input singleton is cleared before spawning, and the next lines read
            // PersonInput.Instance again, so the spawn has to set a new instance.
            PersonInput.Instance = null;
            var result = PlayerSpawn.Instance.Spawn(pos, rot);

            PersonInput.Instance._controller._targetManager._targetRotation = angle;
            
            SetFakeCanvasState(false);
           
            GoogleAnalyticsService.SendEvent("Game", "Tutorial", "4");
            
            // Raises OnComplete for listeners after the handover is done.
            base.Complete();
        }


        private IEnumerator LoadHelper()
        {
            var helperScene = SceneManager.GetSceneByName("HelperInterface");


            // Starts an additive load only when the scene is not loaded already.
            if (!helperScene.isLoaded)
            {
                SceneManager.LoadSceneAsync("HelperInterface", LoadSceneMode.Additive);
            }

            // The scene is looked up by name again each frame, because a lookup made before
            // loading has finished does not report the scene as loaded.
            while (!helperScene.isLoaded)
            {
                Debug.Log("!helperScene.isLoaded");
                yield return null;
                helperScene = SceneManager.GetSceneByName("HelperInterface");
            }

            Debug.Log("CleanTutorial");
            AutoSingletonMonoBehaviour<HelperController>.Instance.CleanTutorial();
        }
    }
}
