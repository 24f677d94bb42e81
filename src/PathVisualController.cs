/*
 * Draws the active agent's path as a line and passes the agent's desired velocity to the boat
 * controller on each UpdateController call. SetActive with null hides the line and stops both.
 */
using UnityEngine;
using UnityEngine.AI;



public class PathVisualController : MonoBehaviour {
	[SerializeField]
	private LineRenderer _renderer;

	[SerializeField]
	private Material _material;


	[SerializeField]
	private NavMeshAgent _agent;

	public void SetActive(NavMeshAgent agent) {
		_agent = agent;
		_renderer.enabled = agent != null;
	}

	public void UpdateController() {
		if (_agent != null) {
			_renderer.positionCount = _agent.path.corners.Length;
			_renderer.SetPositions(_agent.path.corners);
			// Tiles the texture once per 100 units remaining; e.g. 250 units gives a scale of 2.5.
			_material.mainTextureScale = new Vector2(_agent.remainingDistance / 100, 1);

			BoatManager.Instance.BoatController.NavMeshMove(_agent.desiredVelocity);
		}
	}
}
