/*
 * Countdown with a fill image and a seconds label. OnEnable resets the display and pauses the
 * audio, StartTimer restarts the countdown and plays the clip, and the coroutine pauses the audio
 * when time runs out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

	[SerializeField] private Image _fillImage;
	[SerializeField] private Text _timerText;
	[SerializeField] private AudioClip _clip;
	[SerializeField] private AudioSource _source;

	public float TotalTime = 60;

	private IEnumerator _activeTimer;
	public void OnEnable () {
		_fillImage.fillAmount = 1;
		_timerText.text = TotalTime.ToString ();

		_source.Pause ();
	}

	public void StartTimer () {
		// Stopping the previous run keeps two countdowns from writing the display at once.
		if(_activeTimer != null )
			StopCoroutine ( _activeTimer );

		_activeTimer = TimerCoroutine ( TotalTime );
		StartCoroutine ( _activeTimer );
		_source.clip = _clip;
		_source.Play ();
	}

	IEnumerator TimerCoroutine ( float totalTime ) {
		float time = 0f;

		while ( time < totalTime ) {
			yield return null;

			time += Time.deltaTime;

			_fillImage.fillAmount = ( totalTime - time ) / totalTime;

			// The cast truncates, so 59.7 seconds left shows 59.
			_timerText.text = (( int ) ( totalTime - time )).ToString ();
		}
		_source.Pause ();
	}
}
