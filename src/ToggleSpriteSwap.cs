/*
 * Swaps an Image's sprite between two assigned sprites to match a Toggle's isOn state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : MonoBehaviour
{
	[SerializeField]
	private Image tergetGraphic;

	[SerializeField]
	private Sprite on;

	[SerializeField]
	private Sprite off;

	public void SetSprite(Toggle toggle)
	{
		tergetGraphic.sprite = (toggle.isOn ? on : off);
	}
}
