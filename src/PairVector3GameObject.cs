/*
 * Value type grouping one Vector3 with two GameObject references.
 */
using UnityEngine;

public struct PairVector3GameObject
{
    public Vector3 vector;
    public GameObject go;
    public GameObject ground;
}
