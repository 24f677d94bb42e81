/*
 * Shows an animated hand hint for a swipe or tap gesture. StartGesture activates this object,
 * shows the hand and drives the hand Animator through an integer parameter and a bool parameter.
 */
using UnityEngine;

namespace GameUI.Gestures
{
	public class GestureManager : MonoBehaviour
	{
		/// <summary>
		/// The animator receives these values as their ordinals, from SlideHorizontalBoth = 0 to
		/// Tap = 6. Reordering the enum changes which animation plays.
		/// </summary>
		public enum GestureType
		{
			SlideHorizontalBoth,
			SlideHorizontalLeft,
			SlideHorizontalRight,
			SlideVerticalBoth,
			SlideVerticalUp,
			SlideVerticalDown,
			Tap
		}

		[SerializeField]
		private GameObject _hand;

		[SerializeField]
		private GameObject _highLight;

		[SerializeField]
		private Animator _handAnimator;

		private const string BOOL_ACTION = "UseAction";

		private const string ACTION_ID = "ActionID";

		/// <summary>
		/// If StartGesture activates an inactive object, this reset runs inside that SetActive
		/// call. That is before SetAnimation sets the bool back to true, so the order in
		/// StartGesture matters.
		/// </summary>
		public void OnEnable()
		{
			_handAnimator.SetBool(BOOL_ACTION, false);
		}

		private void OnDisable()
		{
			_handAnimator.SetBool(BOOL_ACTION, false);
		}

		/// <summary>
		/// The hand is switched off and then on again before the animation parameters are set.
		/// </summary>
		public void StartGesture(GestureType gesture)
		{
			gameObject.SetActive(true);
			SetActiveAll(false);
			_hand.SetActive(true);
			SetAnimation(gesture);
		}

		private void SetAnimation(GestureType gesture)
		{
			_handAnimator.SetInteger(ACTION_ID, (int)gesture);
			_handAnimator.SetBool(BOOL_ACTION, true);
		}

		public void SetActiveAll(bool state)
		{
			_hand.SetActive(state);
		}
	}
}
