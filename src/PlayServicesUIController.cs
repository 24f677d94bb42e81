/*
 * Button handlers for a friends scene. They send a one-item gift request with the configured icon
 * and id through the GooglePlayManager singleton, open the incoming-requests dialog, and unload
 * the scene named by SCENE_NAME.
 */
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;



public class PlayServicesUIController : GALMEZA.Game.UIControllerParent {
	[SerializeField]
	private Texture2D _icon;
	[SerializeField]
	private string _id = "ITEM_ID";

	public const string SCENE_NAME = "GoogleFriends";
	public void SendGiftRequest() {
		Singleton<GooglePlayManager>.Instance.SendGiftRequest(GPGameRequestType.GIFT, 1, _icon, "Here is some pie", _id);
	}

	public void OpenInbox() {
		Singleton<GooglePlayManager>.Instance.ShowRequestsAccepDialog();
	}

	public void Exit() {
		SceneManager.UnloadSceneAsync(SCENE_NAME);
	}
}
