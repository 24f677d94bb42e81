/*
 * Editor helper that drops this object straight down onto the first collider in one physics layer
 * and makes that collider its parent.
 */
using UnityEngine;

public class SetPhysicParent: MonoBehaviour
{

    public int physicLayer = (int)Layers.PhysicLayers.Ground;
    [ContextMenu("Set")]
    void Set()
    {

        // The ray starts 100 units above the object and reaches 1000 units, so surfaces up to 900
        // units below the object are found.
        Ray ray = new Ray(transform.position + Vector3.up*100f, (-Vector3.up));

        RaycastHit hit;
        if (Physics.Raycast(ray,out hit, 1000f,1 << physicLayer,QueryTriggerInteraction.Ignore))
        {
            transform.SetParent( hit.transform);
            transform.position = hit.point;
        }
        else
        {
            Debug.LogWarning("Not Found");
        }


    }




}
