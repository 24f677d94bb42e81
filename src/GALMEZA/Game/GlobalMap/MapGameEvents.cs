/*
 * Declares a MapGameEvents component that has no members beyond those of SingletonMonoBehaviour.
 */
using UnityEngine;
using GALMEZA.Game.GlobalMap;
using static GALMEZA.Patterns.Base;

namespace GALMEZA.Game.GlobalMap
{
    public class MapGameEvents : SingletonMonoBehaviour<MapGameEvents>
    {
    }
}
