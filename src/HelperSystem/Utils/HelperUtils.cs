/*
 * Static helpers for finding a screen side and for listing the ids of item types that can be
 * equipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HelperSystem.Utils
{
    public static class HelperUtils
    {
        private static readonly int HALF_SCREEN_WIDTH = Screen.width / 2;

        private static List<int> _itemsCanEquip = new List<int>()
        {3, 2};

        public static int GetSide(Vector3 viewPosition)
        {
            // A screen width of 1920 gives 960, so x = 1000 returns -1 and x = 960 returns 1; the
            // half width is read once when the class loads.
            return viewPosition.x > HALF_SCREEN_WIDTH ? -1 : 1;
        }

        public static List<int> GetCanEquipItemsID()
        {
            return DataBaseManager.BalanceDataBase.GetRecords<UltimateData, UltimateData>(x => _itemsCanEquip.Contains(x.Type.ToItemType())).Select(x=> x.Id).ToList();
        }
    }
}
