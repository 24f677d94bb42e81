/*
 * Layout group that places its direct children evenly on a circle of the given Radius. Placement
 * starts at StartAngle and spreads the children over MaxAngle minus MinAngle degrees. Both layout
 * input passes recompute the positions and the set passes do nothing, so placement happens during
 * input calculation and on enable.
 */
using UnityEngine;

namespace UnityEngine.UI {
	public class RadialLayoutGroup : LayoutGroup {

		public float Radius = 50f;
		[Range(0f, 360f)]
		public float MinAngle;
		[Range(0f, 360f)]
		public float MaxAngle = 360f;
		[Range(0f, 360f)]
		public float StartAngle;
		public bool SyncRotation;

		protected override void OnEnable() { base.OnEnable(); CalculateRadial(); }

		public override void SetLayoutHorizontal() { }
		public override void SetLayoutVertical() { }

		public override void CalculateLayoutInputVertical() {
			CalculateRadial();
		}

		public override void CalculateLayoutInputHorizontal() {
			CalculateRadial();
		}

		private void CalculateRadial() {
			// Releasing the previously driven properties first unlocks children that have since
			// been removed.
			m_Tracker.Clear();
			if (transform.childCount == 0)
				return;

			// Children share the arc equally; e.g. 4 children over 0 to 360 get 90 degrees each.
			// With StartAngle 0 and radius 50 they sit at (50,0), (0,50), (-50,0) and (0,-50).
			float angleDelta = (MaxAngle - MinAngle) / transform.childCount;
			float angle = StartAngle;
			for (int i = 0; i < transform.childCount; i++) {
				RectTransform child = (RectTransform)transform.GetChild(i);
				if (child != null) {
					//Adding the elements to the tracker stops the user from modifiying their positions via the editor.
					m_Tracker.Add(this, child,
					DrivenTransformProperties.Anchors |
					DrivenTransformProperties.AnchoredPosition |
					DrivenTransformProperties.Pivot);
					Vector3 pos = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin((angle) * Mathf.Deg2Rad), child.localPosition.z);
					child.localPosition = pos * Radius;
					if (SyncRotation) {
						// Turns the child so its up axis points away from the centre, while its
						// first child is kept upright in world space.
						child.localRotation = Quaternion.Euler(0, 0, angle - 90f);
						if (child.childCount > 0) {
							child.GetChild(0).rotation = Quaternion.identity;
						}
					} else {
						child.localRotation = Quaternion.identity;
					}
					// Centred anchors and pivot keep the child's own centre on the computed point.
					child.pivot = child.anchorMax = child.anchorMin = new Vector2(0.5f, 0.5f);

					angle += angleDelta;
				}
			}
		}
	}
}
