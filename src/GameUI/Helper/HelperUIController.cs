/*
 * Shows one helper message at a time. ShowMessage places the window at the slot its PositionID
 * indexes and sets up the highlight and gesture; a coroutine then types the text. HideMessage,
 * also wired to the close button in Awake, stops the typing and hides everything.
 */
using System.Collections;
using GameUI.Gestures;
using HelperSystem.Data;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Helper
{
	/// <summary>
	/// The hint window of the "HelperInterface" scene: types a message's localized text at its place, with the optional
	/// highlight and gesture hand, and counts as showing until it is closed.
	/// </summary>
	public class HelperUIController : MonoBehaviour
	{
		[SerializeField]
		private Canvas _canvas;

		[SerializeField]
		private GameObject _window;

		[SerializeField]
		private Text _messageText;

		[SerializeField]
		private Transform[] _positions;

		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private Transform _highlightBG;

		[SerializeField]
		private Transform _gestureRoot;

		[SerializeField]
		private GestureManager _gestureManager;

		public bool IsShowing { get; private set; }

		public Transform HighlightBG { get { return _highlightBG; } }

		public Transform GestureRoot { get { return _gestureRoot; } }

		private void Awake()
		{
			_closeButton.onClick.AddListener(HideMessage);
		}

		public void ShowMessage(HelperMessageData data, bool activateOptionalBlock)
		{
			if (data == null)
				return;

			// Stops a previous message's typing, so two coroutines never write the same text.
			StopAllCoroutines();
			IsShowing = true;
			_window.SetActive(true);
			// PositionID must index into _positions.
			_window.transform.position = _positions[(int)data.PositionID].position;

			_highlightBG.gameObject.SetActive(activateOptionalBlock && data.IsHighlightActive);
			_highlightBG.localPosition = data.HighlightOffset;
			_highlightBG.localScale = new Vector3(data.HighlightScale.x, data.HighlightScale.y, 1f);

			_gestureRoot.gameObject.SetActive(activateOptionalBlock && data.IsGestureActive);
			_gestureRoot.localPosition = data.GestureOffset;
			if (activateOptionalBlock && data.IsGestureActive)
				_gestureManager.StartGesture(data.Gesture);

			// Without a localization key, the raw Hint is shown.
			string text = string.IsNullOrEmpty(data.LocalizationKey) ? data.Hint : LanguageManager.Instance.GetTextValue(data.LocalizationKey);
			StartCoroutine(TypeText(text, data.TypingSpeed));
		}

		private IEnumerator TypeText(string text, float charsPerSecond)
		{
			// A zero or negative speed shows the whole text at once.
			if (charsPerSecond <= 0f)
			{
				_messageText.text = text;
				yield break;
			}

			float typed = 0f;
			while (typed < text.Length)
			{
				_messageText.text = text.Substring(0, (int)typed);
				yield return null;
				// Unscaled time keeps typing when the time scale is 0. At 20 characters per
				// second, a 10-character text grows by about one character every 0.05 s and is
				// complete after half a second.
				typed += charsPerSecond * Time.unscaledDeltaTime;
			}
			// The loop stops once the counter reaches the length, before the last character is
			// shown, so the full text is set here.
			_messageText.text = text;
		}

		public void HideMessage()
		{
			StopAllCoroutines();
			IsShowing = false;
			_window.SetActive(false);
			_highlightBG.gameObject.SetActive(false);
			_gestureRoot.gameObject.SetActive(false);
		}

		public void SetCanvasOrder(int order)
		{
			_canvas.sortingOrder = order;
		}
	}
}
