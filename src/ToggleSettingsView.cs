/*
 * Sets a Toggle's value from code and refreshes its on/off sprite in the same step.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
[RequireComponent(typeof(ToggleSpriteSwap))]
public class ToggleSettingsView : MonoBehaviour
{
	private Toggle toggleComponent;

	private ToggleSpriteSwap toggleSpriteSwap;

	/// <summary>
	/// The property has only a setter. Component references are fetched on first use, so it works
	/// even before Awake has run.
	/// </summary>
	public bool IsOn
	{
		set
		{
			if (!toggleComponent)
			{
				toggleComponent = GetComponent<Toggle>();
			}
			if (!toggleSpriteSwap)
			{
				toggleSpriteSwap = GetComponent<ToggleSpriteSwap>();
			}
			toggleComponent.isOn = value;
			toggleSpriteSwap.SetSprite(toggleComponent);
		}
	}
}
