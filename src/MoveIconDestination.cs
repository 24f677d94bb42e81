/*
 * Bag is the only destination defined for a moved icon.
 */
using UnityEngine;


public enum MoveIconDestination
{
    Bag
}
