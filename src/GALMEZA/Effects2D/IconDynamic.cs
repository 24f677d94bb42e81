/*
 * Flies a pooled icon image from a viewport point to a destination on the canvas, shrinking it
 * from 1 to scaleFinish. Unlike ButtonDynamic, it counts scaled time and does not destroy itself
 * at the end. It clears _enable instead, so the pooled object can be set up again by the next
 * Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Effects2D
{
    class IconDynamic : MonoBehaviour
    {
        [SerializeField] private Image _img;
        private float _duration;
        private Vector2 _start;
        private Vector2 _finish;
        private AnimationCurve _speed;
        private float _scaleFinish;
        private float _time;
        private bool _enable;

        public Action<GameObject> Arrived;

        public void Init(Effect2DMoveIconArgs args, RectTransform dest, AnimationCurve speed, Canvas canv, float duration, float scaleFinish)
        {
            _img.sprite = args.Icon;
            var canvRect = canv.GetComponent<RectTransform>();
            // Same viewport-to-canvas conversion as ButtonDynamic: viewport coordinates times
            // canvas size, used as anchoredPosition.
            _start = new Vector2(args.ViewportPosition.x * canvRect.sizeDelta.x, args.ViewportPosition.y * canvRect.sizeDelta.y); 
            _finish = dest.anchoredPosition;
            _scaleFinish = scaleFinish;
            _duration = duration;
            _speed = speed;
            _time = 0;
            _enable = true;

            (transform as RectTransform).anchoredPosition = _start;
        }

        private void Update()
        {
            // _enable is false before the first Init and after arrival, so an idle pooled icon
            // does nothing.
            if (!_enable) return;

            if (_time >= _duration)
            {
                // Effect2DMoveIcon despawns the object inside this handler, before _enable is
                // cleared.
                Arrived?.Invoke(gameObject);
                _enable = false;
                return;
            }

            var rectTransform = transform as RectTransform;
            var speed = _speed.Evaluate(_time / _duration);
            // Example with scaleFinish 0.4: progress 0 gives 1, 0.5 gives 0.7, and 1 gives 0.4.
            var currentScale = (1 - speed) * (1 - _scaleFinish) + _scaleFinish;
            rectTransform.anchoredPosition = Vector2.Lerp(_start, _finish, speed);
            rectTransform.localScale = Vector3.one * currentScale;
            // Scaled time, so the icon freezes while timeScale is 0.
            _time += Time.deltaTime;
        }

        private void OnDestroy()
        {
            Arrived = null;
        }
    }
}
