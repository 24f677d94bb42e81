/*
 * Shows a remaining-time TimeSpan in a Text and toggles whether it is visible.
 */
using System;
using GALMEZA.Game.GlobalMap;
using UnityEngine.AI;
using UnityEngine;
using UnityEngine.UI;



public class PathUIController : MonoBehaviour {
	[SerializeField]
	private Text _timer;

	public void UpdateTimer(TimeSpan span) {
		// Drops fractional seconds; e.g. 00:01:23.4560000 becomes 00:01:23.
		_timer.text = span.ToString().Split('.')[0];
	}

	public void SetActive(bool state) {
		_timer.enabled = state;
	}
}
