/*
 * Shows a target's name with a health bar and an optional tame bar for 3 seconds. Each update
 * restarts the hide timer. Hiding disables the child elements but leaves this GameObject active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TargetInfoUIController : SingletonMonoBehaviour<TargetInfoUIController>
{
	[SerializeField]
	private Text targetName;

	[SerializeField]
	private Image backGroung;

	[SerializeField]
	private Image fillBar;

	[SerializeField]
	private Image tameFillBar;

	/// <summary>
	/// This holds the running hide coroutine, so the next call can stop it before starting a new
	/// one.
	/// </summary>
	private IEnumerator disable;

	private void OnEnable()
	{
		SetActive(false);
	}

	public void SetInto(float fill, string name)
	{
		gameObject.SetActive(true);
		SetActive(true);
		fillBar.fillAmount = fill;
		targetName.text = name;
		if (disable != null)
		{
			StopCoroutine(disable);
		}
		disable = Disable();
		StartCoroutine(disable);
	}

	/// <summary>
	/// The timer starts only while the object is active in the hierarchy, because StartCoroutine
	/// cannot run on an inactive object. Otherwise the bars stay visible.
	/// </summary>
	public void BarChanges(float fill, float hpFill, string name)
	{
		gameObject.SetActive(true);
		SetActive(true);
		if (tameFillBar)
		{
			tameFillBar.fillAmount = fill;
		}
		fillBar.fillAmount = hpFill;
		targetName.text = name;
		if (gameObject.activeInHierarchy)
		{
			if (disable != null)
			{
				StopCoroutine(disable);
			}
			disable = Disable();
			StartCoroutine(disable);
		}
	}

	private IEnumerator Disable()
	{
		yield return new WaitForSeconds(3f);
		SetActive(false);
	}

	/// <summary>
	/// The background object is toggled and the remaining elements only have their components
	/// toggled. The tame bar is optional.
	/// </summary>
	private void SetActive(bool state)
	{
		backGroung.gameObject.SetActive(state);
		fillBar.enabled = state;
		if (tameFillBar)
		{
			tameFillBar.enabled = state;
		}
		targetName.enabled = state;
	}
}
