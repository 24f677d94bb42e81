/*
 * Times a boat's trip along its navigation path. SetActive stores the agent and sets its speed
 * from the path's Passive flag. UpdateController is meant to run each frame: while active it
 * drains energy and switches to passive speed once energy runs out. It also shows the estimated
 * time left and wears down boat durability by the distance moved. On arrival it deactivates and
 * raises OnTimeFinished.
 */
using System;
using GALMEZA.Reusable;
using UnityEngine;
using UnityEngine.AI;



public class PathTimeController : MonoBehaviour {
	[SerializeField]
	private NavMeshAgent _agent;

	public static event Action OnTimeFinished;
	public PathUIController _UiController;

	/// <summary>
	/// MinValue is the passive speed and MaxValue the active one; SecondsToTarget divides by the
	/// same choice.
	/// </summary>
	public RangedFloatValue distanceDivider = new RangedFloatValue(1, 50, 50);

	public void SetActive(NavMeshAgent agent) {
		_agent = agent;
		if (agent != null) {
			_agent.speed = GALMEZA.Game.GlobalMap.PathManager.Instance.Data.Passive ? distanceDivider.MinValue : distanceDivider.MaxValue;
		}
		_UiController.SetActive(agent);
	}

	public float SecondsToTarget => 
		BoatManager.Instance.BoatController._agent.remainingDistance
		 / (GALMEZA.Game.GlobalMap.PathManager.Instance.Data.Passive ? distanceDivider.MinValue
			 : distanceDivider.MaxValue);

	public void UpdateController() {
		if (_agent != null) {
			if(!GALMEZA.Game.GlobalMap.PathManager.Instance.Data.Passive) {
				// Drains one energy unit per 1.2 seconds of frame time.
				PlayerStats.Instance.Energy.CurrentValue -= Time.deltaTime / 1.2f;
				GALMEZA.Game.GlobalMap.PathManager.Instance.Data.Passive = PlayerStats.Instance.Energy.CurrentValue <= 0;
				_agent.speed = GALMEZA.Game.GlobalMap.PathManager.Instance.Data.Passive ? distanceDivider.MinValue : distanceDivider.MaxValue;
			}

			// remainingDistance can be Infinity while the path is not yet known, and that value
			// would be useless as a timer.
			if (!float.IsInfinity(SecondsToTarget))
				_UiController.UpdateTimer(TimeManager.CurrentDateTime.AddSeconds(SecondsToTarget) - TimeManager.CurrentDateTime);
			// Durability falls by the distance the boat wants to move this frame.
			BoatManager.Instance.BoatController._durability.CurrentValue -= BoatManager.Instance.BoatController._agent.desiredVelocity.magnitude * Time.deltaTime;

			if (BoatManager.Instance.BoatController._agent.remainingDistance < BoatManager.Instance.BoatController._agent.stoppingDistance) {
				// Passing null also hides the timer, because the UI receives the agent as a bool
				// through Unity's null check.
				SetActive(null);
				if (OnTimeFinished != null) OnTimeFinished();
			}
		}
	}
}
