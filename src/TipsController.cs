/*
 * Shows localized tip text, either for 3 seconds or as a static tip that stays until hidden. A
 * static flag shared by all instances can block further timed tips until SetBlock(false) is
 * called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TipsController : SingletonMonoBehaviour<TipsController>
{
	[SerializeField]
	private Text _tipText;

	[Header("Nullable")]
	[SerializeField]
	private Image _background;

	[Header("Nullable")]
	[SerializeField]
	private Image _border;

	public IEnumerator tip;

	private static bool isBlockedTip;

	private void Start()
	{
		SetActive(false);
	}

	public static void SetBlock(bool state)
	{
		isBlockedTip = state;
	}

	/// <summary>
	/// The raw message is shown when Localization.GetTip returns an empty string. The tip hides
	/// itself after 3 seconds and clears its handle.
	/// </summary>
	public IEnumerator Tip(string msg)
	{
		SetActive(true);
		_tipText.text = ((Localization.GetTip(msg) == string.Empty) ? msg : Localization.GetTip(msg));
		_tipText.color = Color.white;
		yield return new WaitForSeconds(3f);
		SetActive(false);
		tip = null;
	}

	/// <summary>
	/// A call with isBlocked true still shows its own tip, then sets the shared flag. From then on,
	/// every later SetTip is ignored until SetBlock(false).
	/// </summary>
	public void SetTip(string msg, bool isBlocked = false)
	{
		if (string.IsNullOrEmpty(msg))
		{
			Debug.Log("Try set null message.");
		}
		else if (gameObject.activeInHierarchy && !isBlockedTip)
		{
			if (isBlocked)
			{
				isBlockedTip = isBlocked;
			}
			if (tip != null)
			{
				StopCoroutine(tip);
			}
			tip = Tip(msg);
			StartCoroutine(tip);
		}
	}

	/// <summary>
	/// Any timed tip is stopped, so this text stays on screen until SetActive(false).
	/// </summary>
	public void StartStaticTip(string msg)
	{
		if (tip != null)
		{
			StopCoroutine(tip);
			tip = null;
		}
		if (_background)
		{
			_background.enabled = true;
		}
		if (_border)
		{
			_border.enabled = true;
		}
		_tipText.enabled = true;
		_tipText.text = ((Localization.GetTip(msg) == string.Empty) ? msg : Localization.GetTip(msg));
		_tipText.color = Color.white;
	}

	/// <summary>
	/// Hiding also stops a running timed tip. The null checks allow any of the three graphics to be
	/// unassigned.
	/// </summary>
	public void SetActive(bool state = false)
	{
		if (!state && tip != null)
		{
			StopCoroutine(tip);
			tip = null;
		}
		if (_background)
		{
			_background.enabled = state;
		}
		if (_border)
		{
			_border.enabled = state;
		}
		if (_tipText)
		{
			_tipText.enabled = state;
		}
	}
}
