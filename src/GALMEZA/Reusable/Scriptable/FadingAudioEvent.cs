/*
 * Adds volume fading to a simple audio event, running each fade as a coroutine on a component the
 * caller gives.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GALMEZA.Reusable.Scriptable {
    [CreateAssetMenu(menuName = "Audio Events/Fading")]
    public class FadingAudioEvent : SimpleAudioEvent {
        public float FadeSpeed = 1;
        private IEnumerator _audioFade;
        private MonoBehaviour _lastHanler;

        public IEnumerator AudioFade(AudioSource CurrentSource, float targetVolume) {
            // Each frame moves the volume a fraction toward the target, for example about 1.7
            // percent at 60 fps with FadeSpeed 1. It stops within 0.05 of the target or when the
            // source is gone.
            while (CurrentSource != null && Math.Abs(CurrentSource.volume - targetVolume) > 0.05f) {
                CurrentSource.volume = Mathf.Lerp(CurrentSource.volume, targetVolume, Time.deltaTime * FadeSpeed);
                yield return null;
            }
        }

        public void Fade(float targetVolume, AudioSource source, MonoBehaviour handler) {
            // The previous fade is stopped on its own handler first, so only one fade per asset
            // runs.
            if (_lastHanler!=null && _audioFade!=null) {
                _lastHanler.StopCoroutine(_audioFade);
            }
            _lastHanler = handler;
            _audioFade = AudioFade(source, targetVolume);
            _lastHanler.StartCoroutine(_audioFade);
        }
    }
}
