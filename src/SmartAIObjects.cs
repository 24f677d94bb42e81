/*
 * Singleton exposing the possibleCreeps GameObject array for other code to read.
 */
using UnityEngine;
using GALMEZA.Game.AI;
using GALMEZA.Patterns;

public class SmartAIObjects : Singleton<SmartAIObjects>
{
    public GameObject[] possibleCreeps;
}
