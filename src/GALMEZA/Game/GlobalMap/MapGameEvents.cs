using UnityEngine;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.GlobalMap.Boat;
using GALMEZA.Patterns.Base;
using GALMEZA.Game.Quests;
using GALMEZA.Game.ShipBuilding;
using GALMEZA.Game.Projectiles;
using GALMEZA.Game.Items.Boosters;

namespace GALMEZA.Game.GlobalMap
{
    public class MapGameEvents : SingletonMonoBehaviour<MapGameEvents>
    {
    }
}
