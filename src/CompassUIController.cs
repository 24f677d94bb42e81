/*
 * Slides a compass strip sideways to match the player's heading, updating on each
 * PlayerStats.OnPlayerUpdate event while enabled.
 */
using GALMEZA.Game.Person;
using UnityEngine;
using UnityEngine.UI;

public class CompassUIController : MonoBehaviour
{
    private Transform targetTransform;

    private RectTransform rectTransform;

    private Vector3 defaultPosition;

    [SerializeField] private Vector3 offset;

    [SerializeField]
    private float multiplier = 1.6f;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        defaultPosition = rectTransform.localPosition;
    }

    private void OnEnable()
    {
        PlayerStats.OnPlayerUpdate += PlayerUpdate;

    }

    private void OnDisable()
    {
        PlayerStats.OnPlayerUpdate -= PlayerUpdate;
    }

    private void PlayerUpdate()
    {

        // The first update only caches the target and moves nothing; later updates read the
        // heading from the same target root.
        if (targetTransform == null)
        {
            targetTransform = PersonInput.Instance._controller._targetManager._targetRoot;
        }
        else
        {
            float angle = PersonInput.Instance._controller._targetManager._targetRoot.eulerAngles.y + offset.y;
            // Wraps the yaw into the range -180 to 180 so the strip moves both ways. For example,
            // yaw 270 with zero offset becomes -90, which gives x = 144 at the default multiplier
            // of 1.6.
            if (angle > 180) angle -= 360;

            defaultPosition.x = -angle * multiplier;
            rectTransform.localPosition = defaultPosition;
        }
    }

}
