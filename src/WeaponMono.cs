/*
 * Holds a public attack state number on a game object.
 */
using UnityEngine;

public class WeaponMono : MonoBehaviour
{
    public int attackState = 0;
}
