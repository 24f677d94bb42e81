using UnityEngine;

namespace GameUI.Gestures
{
	public class GestureManager : MonoBehaviour
	{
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

		public void OnEnable()
		{
			_handAnimator.SetBool("UseAction", value: false);
		}

		private void OnDisable()
		{
			_handAnimator.SetBool("UseAction", value: false);
		}

		public void StartGesture(GestureType gesture)
		{
			base.gameObject.SetActive(value: true);
			SetActiveAll(state: false);
			_hand.SetActive(value: true);
			SetAnimation(gesture);
		}

		private void SetAnimation(GestureType gesture)
		{
			_handAnimator.SetInteger("ActionID", (int)gesture);
			_handAnimator.SetBool("UseAction", value: true);
		}

		public void SetActiveAll(bool state)
		{
			_hand.SetActive(state);
		}
	}
}
