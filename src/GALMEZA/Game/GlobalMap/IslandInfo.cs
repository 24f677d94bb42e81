/*
 * Places an island's map pointer, tints it by danger level, and stores the balance records whose
 * Name equals this GameObject's name. Start fetches those records and passes them to Initialize,
 * which positions and colours the pointer before keeping the records. SetActive switches the
 * pointer and the collider together, and SetTimer writes a countdown into the pointer title.
 */
using System.Linq.Expressions;
using System;
using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Game.GlobalMap;

namespace GALMEZA.Game.GlobalMap
{
    public class IslandInfo : MonoBehaviour
    {
        [ContextMenu("Init")]
        void Start()
        {
            // The ContextMenu attribute lets this lookup and setup be rerun from the editor.
            Initialize(DataBaseManager.BalanceDataBase.GetRecords<IslandData, IslandData>
                        (x => x.Name == this.name));
        }
        [System.Serializable]
        public struct IslandData
        {
            public string Name { get; set; }
            [SerializeField]
            private string _displayName;
            public string DisplayName
            {
                get
                {
                    return _displayName;
                }
                set
                {
                    _displayName = value;
                }
            }
            public Danger Danger { get; set; }
            public bool PvpEnabled { get; set; }
            public int Resources { get; set; }
        }
        public PointerUIController pointer;
        public IslandData[] IslandDatas;
        public GameObject collider;
        [Header("Danger")]
        public Danger danger;
        public Vector3 size = new Vector3(200f, 0f, 200f);
        /// <summary>
        /// Indexed by (int)danger, so the order must follow Safe, Low, Medium, Hard: four colours
        /// for four values.
        /// </summary>
        public Color[] colors = new Color[]{Color.white,
                                            Color.green + Color.gray,
                                            Color.yellow + Color.gray,
                                            Color.red + Color.gray};
        public enum Danger
        {
            Safe,
            Low,
            Medium,
            Hard
        }
        public void Initialize(IslandData[] datas)
        {
            // Half the size is added to the island position, so the default size (200, 0, 200)
            // puts the pointer 100 units along x and z from the island origin.
            pointer.transform.position = transform.position + size / 2f;

            pointer.Init();
            pointer.pointerImage.color = colors[(int)danger]; 

            // The pointer is already set up at this point, so null or empty records only leave the
            // previous IslandDatas in place.
            if (
                 datas == null
              || datas.Length == 0) return;

            IslandDatas = datas;
        }
        public void SetActive(bool state)
        {
            pointer.gameObject.SetActive(state);
            collider.SetActive(state);
        }
        public void SetTimer(TimeSpan span)
        {
            // A span of 1 h 2 min 3.5 s prints as 01:02:03.5000000 and becomes 01:02:03. From one
            // day up, the text before the first dot is the day count.
            pointer.SetTitle(span.ToString().Split('.')[0]);
        }        
    }
}
