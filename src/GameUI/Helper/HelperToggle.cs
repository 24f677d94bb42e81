/*
 * Mirrors the global helper-enabled flag in a UI Toggle. The toggle is read from the
 * HelperController singleton on enable and written back to it on click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Helper
{
	public class HelperToggle : MonoBehaviour
	{
		[SerializeField]
		private Toggle _toggle;

		[SerializeField]
		private GameToggleSpriteSwap _toggleSwap;

		private void OnEnable()
		{
			_toggle.isOn = AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.IsHelperEnabled;
		}

		/// <summary>
		/// The method reads _toggle.isOn at click time, so it must run after the Toggle has updated
		/// its value.
		/// </summary>
		public void OnToggleClick()
		{
			AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.SetHelperState(_toggle.isOn);
		}
	}
}
