/*
 * Base item record shared by the armour, chest, food, supply and weapon types. Id and Name wrap
 * private fields that Unity serializes, while GetExp and StackCount are plain auto-properties.
 */
using UnityEngine;

namespace Game.DataBase
{
    [System.Serializable]
    public class BaseItem
    {
        [SerializeField]
        private int _id;

        [SerializeField]
        private string _name;

        public BaseItem() { }

        public int Id {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Unity does not serialize auto-properties, so unlike Id and Name this value and
        /// StackCount are not kept in Unity-serialized data.
        /// </summary>
        public int GetExp { get; set; }

        /// <summary>
        /// Количество обьектов в одной ячейке
        /// </summary>
        public int StackCount { get; set; }

        public override string ToString()
        {
            return string.Format("[BaseItem: Id={0}, Name={1},  GetExp={2}, StackCount={3} ]",
                Id,
                Name,
                GetExp,
                StackCount
                );
        }
    }
}
