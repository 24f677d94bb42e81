/*
 * Moves a UI object from a viewport point to the destination's anchoredPosition while scaling it
 * from scaleStart to scaleFinish along the speed curve. It counts unscaled time, so it keeps
 * moving while the game is paused. When the duration runs out it raises Arrived and removes itself
 * from the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Effects2D
{
    class ButtonDynamic : MonoBehaviour
    {
        private float _scaleStart = 1f;
        private float _duration;
        private Vector2 _start;
        private Vector2 _finish;
        private AnimationCurve _speed;
        private float _scaleFinish;
        private float _time;

        public Action<GameObject> Arrived;

        public void Init (GameObject go, Vector2 viewportPosition, RectTransform destination, AnimationCurve speed, Canvas canv, float duration, float scaleStart, float scaleFinish) {
            _scaleStart = scaleStart;
            var canvRect = canv.GetComponent<RectTransform>();
            // Viewport coordinates times canvas size. Example: (0.5, 0.5) on a 1080x1920 canvas
            // gives (540, 960), which is used as anchoredPosition.
            _start = new Vector2(viewportPosition.x * canvRect.sizeDelta.x, viewportPosition.y * canvRect.sizeDelta.y); 
            // The destination is read once, so moving the destination later does not change the
            // path.
            _finish = destination.anchoredPosition;
            _scaleFinish = scaleFinish;
            _duration = duration;
            _speed = speed;
            _time = 0;

            (transform as RectTransform).anchoredPosition = _start;
        }

        private void Update()
        {
            if (_time >= _duration)
            {
                Arrived?.Invoke(gameObject);
                // Only this component is destroyed; the GameObject stays where the move left it.
                Destroy(this);
                return;
            }

            var rectTransform = transform as RectTransform;
            var spd = _speed.Evaluate(_time / _duration);
            // Example with scaleStart 3 and scaleFinish 1: progress 0 gives 3, 0.5 gives 2, and 1
            // gives 1.
            var currentScale = (1 - spd) * (_scaleStart - _scaleFinish) + _scaleFinish;
            rectTransform.anchoredPosition = Vector2.Lerp(_start, _finish, spd);
            rectTransform.localScale = Vector3.one * currentScale;
            _time += Time.unscaledDeltaTime;
        }

        private void OnDestroy() {
            // Drops subscribers so that the delegates no longer hold references after destruction.
            Arrived = null;
        }
    }
}
