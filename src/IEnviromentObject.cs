/*
 * Hitable environment object that takes damage with hit details and can be destroyed.
 */
using UnityEngine;

internal interface IEnviromentObject
{
    bool Destroy();
    void GetDamage(float damage, float defensePenetration, Transform sender, Vector3 hitPoint, Collider hitCollider);
    bool IsHitable { get; }
}
