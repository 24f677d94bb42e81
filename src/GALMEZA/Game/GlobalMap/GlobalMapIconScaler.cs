/*
 * Resizes a map icon to follow the map camera's height. While enabled, it listens for the
 * controller's height changes, maps the height's Percents onto its own Scale range and applies the
 * result uniformly.
 */
using UnityEngine;
using GALMEZA.Reusable;

namespace GALMEZA.Game.GlobalMap
{
    public class GlobalMapIconScaler : MonoBehaviour
    {
        public bool FollowPlayer;

        public RangedFloatValue Scale = new RangedFloatValue(10, 100, 100);
        // Use this for initialization
        public void OnEnable()
        {
            GlobalMapController.Instance.Hieght.OnValueChange += OnChange;
        }

        public void OnDisable()
        {
            if (GlobalMapController.Instance)
                GlobalMapController.Instance.Hieght.OnValueChange -= OnChange;
        }

        public void OnChange(float value)
        {
            // The passed value is ignored; Percents is read from the controller instead.
            Scale.Percents = GlobalMapController.Instance.Hieght.Percents;
            transform.localScale = Vector3.one * Scale.CurrentValue;
        }
    }
}
