// The resource check of the craft panel: each resource of the shown recipe with the count the
// inventory has and the count the craft needs (times the multiplier). Raises OnCraftInfoSet when a recipe is shown.
using System;
using System.Linq;
using Game.DataBase;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Craft
{
    public class CraftCheckUIController : MonoBehaviour
    {
        [SerializeField]
        private Text _resourcesText;

        public static event Action OnCraftInfoSet;

        public string[] Lines { get; private set; }

        public void SetInfo(CraftRecord[] records)
        {
            int multiplier = Singleton<CraftManager>.Instance.CurrentMultiplier;
            Lines = records.Select(x =>
            {
                var record = DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(rec => rec.Id == x.ResourceId);
                return string.Format("{0} {1}/{2}", DataBaseManager.IdToName(x.ResourceId), record == null ? 0 : record.Count, x.ResourceCount * multiplier);
            }).ToArray();

            if (_resourcesText) _resourcesText.text = string.Join("\n", Lines);
            if (OnCraftInfoSet != null) OnCraftInfoSet();
        }
    }
}
