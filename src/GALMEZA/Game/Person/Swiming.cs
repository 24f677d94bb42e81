/*
 * PersonController's swimming sub-module. The body swims while it is inside a water collider
 * (Unity's "Water" layer, 4); OnUnderwaterChange reports when the camera goes under water or
 * comes up again (SimpleFog switches to the underwater fog).
 */
using System;
using UnityEngine;

[Serializable]
public class Swiming
{
    public const int WATER_LAYER = 4;
    public static event Action<bool> OnUnderwaterChange;

    /// <summary>The body is in water: the player swims.</summary>
    public bool Enabled;
    /// <summary>The camera is in water.</summary>
    public bool IsUnderwater;

    public void Check(Vector3 bodyPosition, Vector3 cameraPosition)
    {
        Enabled = InWater(bodyPosition);

        bool underwater = InWater(cameraPosition);
        if (underwater == IsUnderwater)
            return;

        IsUnderwater = underwater;
        if (OnUnderwaterChange != null)
            OnUnderwaterChange(underwater);
    }

    static bool InWater(Vector3 position)
    {
        return Physics.OverlapSphere(position, 0.01f, 1 << WATER_LAYER, QueryTriggerInteraction.Collide).Length > 0;
    }
}
