/*
 * Keeps this object following the main camera each physics step. Its position is the camera
 * position plus LocalOffset in camera space plus WorldOffset in world space, and it faces the
 * camera's horizontal heading.
 */
using UnityEngine;

public class MoveRain : MonoBehaviour {
	[SerializeField]
	Transform CameraTransform {
		get {
			if (Camera.main) {
				return Camera.main.transform;
			} else {
				return null;
			}
		}
	}

	[SerializeField]
	public Vector3 LocalOffset;

	[SerializeField]
	public Vector3 WorldOffset;

	void Reset() {
		FixedUpdate();
	}

	[ContextMenu("Init")]
	void FixedUpdate() {
		if (!CameraTransform) {
			return;
		}
		transform.position = CameraTransform.position + CameraTransform.TransformVector(LocalOffset) + WorldOffset;
		// Dropping the y component flattens the heading so the object never pitches; e.g. forward
		// (0,0.6,0.8) becomes (0,0,1).
		transform.forward = (CameraTransform.forward - Vector3.up * CameraTransform.forward.y).normalized;
	}
}
