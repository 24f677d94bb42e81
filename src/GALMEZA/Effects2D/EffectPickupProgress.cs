/*
 * Shows a radial fill indicator at the screen position of a world point. The fill grows from 0 to
 * 1 over args.Time seconds, then the indicator hides and the callback runs. Only one fill runs at
 * a time: a new Init stops the running fill, and that fill's callback is never called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Effects2D
{
    public class EffectPickupProgress : MonoBehaviour
    {
        [SerializeField] private Image pickupIndicator;
        [SerializeField] private RectTransform _canvRect;

        private bool _inProgress;
        private PuckupProgressArgs _args;
        private IEnumerator pickup;

        public void Init(IEffect2DArgs args)
        {
            // Stopping the running coroutine drops its callback and leaves the indicator visible
            // until the new fill repositions it.
            if (_inProgress)
            {
                StopCoroutine(pickup);
                pickup = null;
            }

            _inProgress = true;
            _args = (PuckupProgressArgs)args;
            pickup = Pickup();
            StartCoroutine(pickup);
        }

        private IEnumerator Pickup()
        {
            pickupIndicator.gameObject.SetActive(true);
            
            var viewPos = Camera.main.WorldToViewportPoint(_args.WorldPosition);
            // Viewport to screen position. Example: viewport (0.5, 0.25) on an 800x600 canvas with
            // lossyScale 1 gives (400, 150).
            var canvasPos = new Vector2(_canvRect.sizeDelta.x * viewPos.x * _canvRect.transform.lossyScale.x,
                _canvRect.sizeDelta.y * viewPos.y * _canvRect.transform.lossyScale.y);

            pickupIndicator.transform.position = canvasPos;
            // Each frame adds deltaTime / Time. Example: a 2-second fill at 60 fps takes about 120
            // frames. The step uses scaled time, so the fill stalls while timeScale is 0. A Time
            // of 0 makes the step infinite, and the loop ends after one frame.
            for (float i = 0; i < 1; i += Time.deltaTime / _args.Time)
            {
                pickupIndicator.fillAmount = i;
                yield return null;
            }
            
            pickupIndicator.gameObject.SetActive(false);
            _args.Callback?.Invoke();
            _inProgress = false;
            pickup = null;
        }
    }
}
