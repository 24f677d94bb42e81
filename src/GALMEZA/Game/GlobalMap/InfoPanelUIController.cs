/*
 * Shows details of the island tapped on the global map and starts a swim route to it. SetInfo
 * fills in the name, the PvP state and one pooled resource slot per island data entry, or hides
 * the panel for null or empty info. SwimButton hands the stored island to PathManager and then
 * closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.DataBase;
using SmartLocalization;

namespace GALMEZA.Game.GlobalMap
{
    public class InfoPanelUIController : MonoBehaviour
    {
        public Text NameText;
        public Text PvpText;
        public Transform resourcesRoot;
        public GameObject prefab;

        private IslandInfo _info;
        public GameObject DriftButton;
        public GameObject _swimButton;
        public GameObject _swimPanel;
        public GameObject _tipPanel;

        public void SetInfo(IslandInfo info)
        {
            _info = info;
            gameObject.SetActive(info && info.IslandDatas.Length > 0);

            if (info == null || info.IslandDatas.Length == 0)
                return;

            NameText.text = info.IslandDatas[0].DisplayName;
            PvpText.text = info.IslandDatas[0].PvpEnabled ? "Enabled" : "Disabled";

            // Earlier slots are despawned first so that repeated taps don't stack resource icons.
            SmartPool.Instance.DespawnAll(resourcesRoot);

            foreach (var data in info.IslandDatas)
            {
                var spawned = SmartPool.Instance.Spawn(prefab, resourcesRoot, Vector3.one);

                var slot = spawned.GetComponent<SimpleUISlot>();

                slot.Clear();
                slot.Init(string.Empty, DataBaseManager.ToSprite(data.Resources), Color.white, 0);
            }

            // Swim controls appear only when a boat controller exists; otherwise the tip panel
            // shows.
            SetSwimButtons(BoatManager.Instance.BoatController != null);
            Debug.Log("InfoPanelUIController-> SetInfo");
        }

        public void SwimButton(bool passive)
        {
            Debug.Log("InfoPanelUIController-> SwimButton");
            // The route runs from the map pointer to the island position offset by half its size,
            // so SetInfo must first have stored a non-null island.
            SingletonMonoBehaviour<PathManager>.Instance.Initialize(SingletonMonoBehaviour<GlobalMapController>.Instance.PointerTransform.position, _info.gameObject.transform.position + (_info.size / 2f), passive, _info);
            SetInfo(null);
        }

        public void SetSwimButtons(bool state)
        {
            _swimPanel.SetActive(state);
            _tipPanel.SetActive(!state);
        }
    }
}
