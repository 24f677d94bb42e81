/*
 * Run as a coroutine, Flicker shows a muzzle flash object for 0.05 seconds after adding a random 0
 * to 180 degrees to its z angle.
 */
using System.Collections;
using UnityEngine;

public class ShootingWeapon : MonoBehaviour
{

    /// <summary>
    /// Cached so each flash does not allocate a new wait object.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(0.05f);
    public GameObject go;

    public IEnumerator Flicker()
    {
        
        go.transform.rotation = Quaternion.Euler(go.transform.rotation.eulerAngles + Vector3.forward*Random.value * 180);

        go.SetActive(true);
        yield return wait;
        go.SetActive(false);

    }

 
}
