/*
 * Moves the object each FixedUpdate from the keyboard axes and, while the right mouse button is
 * held, turns it with mouse motion scaled by mouse_sens.
 */
using UnityEngine;

public class FirstPersonCameraMove : MonoBehaviour {
	private float vert;
	float _mouseY;
	float _mouseX;

	private float hor;

	private Vector3 cam_pos;
	private Vector3 cam_forw;

	[SerializeField]
	private float mouse_sens = 1f;

	void Awake() {
	}

	void FixedUpdate() {

		vert = Input.GetAxis("Vertical");
		hor = Input.GetAxis("Horizontal");

		if (Input.GetMouseButton(1)) {
			_mouseY = Input.GetAxis("Mouse Y") * mouse_sens;
			_mouseX = Input.GetAxis("Mouse X") * mouse_sens;

			// Mouse Y changes pitch around the x axis (subtracted, so moving the mouse up looks
			// up) and Mouse X adds yaw around y, on top of the current Euler angles.
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles - Vector3.right * _mouseY + Vector3.up * _mouseX);
		}

		transform.position += transform.right * hor + transform.forward * vert;
	}
}
