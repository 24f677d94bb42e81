/*
 * Tutorial step that shows its message, switches to the game canvas and waits for a press. It then
 * waits up to 7 seconds, or until the cutscene player has moved far enough, before reporting
 * completion and hiding the message. The start position is taken from the cutscene in Execute.
 * Without a cutscene the distance stays 0, so only the timer ends the step.
 */
using System;
using System.Collections;
using Cutscenes;
using Game.UI;
using UnityEngine;



namespace HelperSystem.Actions
{
    public class ActionTutorialPhase1 : AbstractHelperAction
	{
        private const float WAIT_TIME = 3f;
        private const int DEFAULT_CANVAS_ORDER = 10;

        private const string ANALYTIC_CATEGORY = "tutor";
        private const string ANALYTIC_ACTION_BEGIN = "onClick joystic ";
        private const string ANALYTIC_ACTION_END = "onRelease joystic ";
        private const string ANALYTIC_END_TIMER = "endTimerStep ";

	    private Vector3 _initialPos;
	    private NewGameCutscene _cutscene;
	    /// <summary>
	    /// Compared against a squared distance, so 7 means about 2.65 units of actual movement.
	    /// </summary>
	    private float _completeDistance = 7f;

	   public ActionTutorialPhase1(Action<HelperMessageType> callback)
        {
            OnCompleteAction = callback;
            _messageType = HelperMessageType.TutorialPhase1;
        }

	    public override void Execute()
	    {
	        // The player start position is read here so that later movement can be measured from
	        // it.
	        _cutscene = GameObject.FindObjectOfType<NewGameCutscene>();
	        if (_cutscene != null)
                _initialPos = _cutscene.GetPlayerPosition();

	        HelperController.Instance.UIController.SetCanvasOrder(DEFAULT_CANVAS_ORDER);
	        // Runs on HelperController because this action is not a MonoBehaviour.
	        HelperController.Instance.StartCoroutine(WaitCoroutine());
	    }

	    private IEnumerator WaitCoroutine()
	    {
            var data = GetData();
            HelperController.Instance.UIController.ShowMessage(data, false);
            GameUIManager.Instance.SetActiveController(ControllerNames.GAME_CANVAS); 
	        yield return WaitForInput();
            CompleteAction();
        }

        private IEnumerator WaitForInput()
        {
            while (!HasInput())
            {
                yield return null;
            }
            // Analytic ID 0 is recorded only once for this action.
            SendOneTimeAnalyticEvent(0, ANALYTIC_CATEGORY, ANALYTIC_ACTION_BEGIN + GetHelperMessageID(), string.Empty);

            // The timer counts down with Time.deltaTime, so it slows together with timeScale.
            float waitTime = 7f;
            while (waitTime > 0f)
            {
                waitTime -= Time.deltaTime;
                // Reaching the distance zeroes the timer, and the loop ends after this frame's
                // yield.
                if (GetDeltaDistance() >= _completeDistance)
                    waitTime = 0f;
                
                // A release during the wait records ID 1, only on the first release.
                if (!HasInput())
                    SendOneTimeAnalyticEvent(1, ANALYTIC_CATEGORY, ANALYTIC_ACTION_END + GetHelperMessageID(), string.Empty);
                yield return null;
            }
        }

        private bool HasInput()
        {
            return Input.GetMouseButton(0) || Input.touchCount > 0;
        }

	    private float GetDeltaDistance()
	    {
	        // Squared length: moving by (2, 0, 2) gives 8, which is at least 7 and ends the wait.
	        return _cutscene != null ? (_cutscene.GetPlayerPosition() - _initialPos).sqrMagnitude : 0f;
	    }

        private void CompleteAction()
        {
            // Completion is raised before the message is hidden.
            RaiseOnCompleteAction();
            HelperController.Instance.UIController.HideMessage();
        }
    }
}
