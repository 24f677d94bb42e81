/*
 * Starts flying-icon animations on one canvas. The args overload spawns the prefab from SmartPool
 * under the canvas, lets IconDynamic move it to the destination and despawns it when Arrived
 * fires. The GameObject overload moves an existing object with ButtonDynamic instead, so nothing
 * is pooled.
 */
using UnityEngine;

namespace GALMEZA.Effects2D
{
    public class Effect2DMoveIconArgs : IEffect2DArgs
    {
        public string Name => $"Move Icon";
        public Vector2 ViewportPosition;
        public Sprite Icon;
    }
    public class Effect2DMoveIcon : MonoBehaviour
    {
        [SerializeField] private RectTransform destination;
        [SerializeField] private Canvas canvas;
        
        /// <summary>
        /// Linear curve that maps normalized time 0..1 to travel progress 0..1; IconDynamic and
        /// ButtonDynamic evaluate it every frame.
        /// </summary>
        private AnimationCurve speed = new AnimationCurve(new[] { new Keyframe(0, 0), new Keyframe(1, 1) });
        [SerializeField] private float Duration = 1f;
        [SerializeField] private float ScaleFinish = 0.4f;

        private AnimationCurve speedButton = new AnimationCurve(new[] { new Keyframe(0, 0), new Keyframe(1, 1) });

        public void Init(IEffect2DArgs args, GameObject prefab)
        {
            // The canvas RectTransform becomes the parent, so positions computed in canvas units
            // match the icon's anchoredPosition.
            var go = SmartPool.Instance.Spawn(prefab, canvas.GetComponent<RectTransform>(), Vector3.one);
            var icon = go.GetComponent<IconDynamic>();
            icon.Arrived += OnIconArrived;

            // args must be an Effect2DMoveIconArgs or this cast throws.
            icon.Init((Effect2DMoveIconArgs)args, destination, speed, canvas, Duration, ScaleFinish);
        }

        private void OnIconArrived(GameObject go)
        {
            SmartPool.Instance.Despawn(go);
        }

        public void Init (GameObject go, Vector2 ViewportPosition, RectTransform destination, float scaleStart, float scaleFinish)
        {
            // ButtonDynamic destroys itself at the end of its move, so a later call usually adds a
            // fresh component.
            var icon = go.GetComponent<ButtonDynamic>();
            if (icon == null)
                icon = go.AddComponent<ButtonDynamic>();
            icon.Init(go, ViewportPosition, destination, speedButton, canvas, 3f, scaleStart, scaleFinish);
        }
    }
}
