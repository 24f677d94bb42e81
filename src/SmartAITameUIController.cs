/*
 * The world-space bars of a tamed animal (the "TameCanvas" prefab): health and hunger
 * as fill amounts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmartAITameUIController : MonoBehaviour
{
	[SerializeField]
	private Image _healthBar;

	[SerializeField]
	private Image _hungerBar;

	public void SetHealth(float percents)
	{
		if (_healthBar)
		{
			_healthBar.fillAmount = percents;
		}
	}

	public void SetHunger(float percents)
	{
		if (_hungerBar)
		{
			_hungerBar.fillAmount = percents;
		}
	}
}
