/*
 * Sets up a pointer label. Init points the canvas at the global map camera and hides the title,
 * and SetTitle shows text only when it is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;



public class PointerUIController : MonoBehaviour {
	public Canvas canvas;
	public Image pointerImage;
	public Text title;

	public void Init() {
		canvas.worldCamera = GALMEZA.Game.GlobalMap.GlobalMapController.Instance.camera;
		SetTitle();
	}

	public void SetTitle(string data = null) {
		if (string.IsNullOrEmpty(data)) {
			title.enabled = false;
			return;
		}
		title.enabled = true;
		title.text = data;
	}
}
