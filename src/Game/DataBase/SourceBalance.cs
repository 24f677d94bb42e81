using SQLite4Unity3d;
using GameItems;
using System.Linq;

namespace Game.DataBase
{
    /// <summary>
    /// Стрктура описывает элемент SourceDrop и способность выпадения
    /// </summary>
    [System.Serializable, Table("SourceDrop")]
    public struct SourceDrop
    {
        /// <summary>
        /// Имя источника дропта
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Название элемента выпадения
        /// </summary>
        public string DropName { get; set; }

        /// <summary>
        /// Количество выпадение элемента
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Строка строка шанса выпадения элемента из 100%
        /// (String must be convertable to float)
        /// </summary>
        public string DropChance { get; set; }

        /// <summary>
        /// Шанс выпадения 
        /// </summary>
        public float DropChanceFloat { get { return System.Single.Parse(DropChance.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture); } }

        public static implicit operator InventoryRecord(SourceDrop drops)
        {
            return new InventoryRecord { Name = drops.DropName, Count = drops.Count, Id = DataBaseManager.NameToId(drops.DropName), Durability = 100, Pickuped = true };
        }
        static public PairInvenyoryRecordRate[] ToInventoryRecord(SourceDrop[] drops)
        {
            PairInvenyoryRecordRate[] ret = new PairInvenyoryRecordRate[drops.Length];
            for(int i = 0; i < ret.Length; i++)
            {
                ret[i] = new PairInvenyoryRecordRate();
                ret[i].record = drops[i];
                ret[i].rate = drops[i].DropChanceFloat;
            }
            return ret;
        }
    }

    /// <summary>
    /// Модель описывающая параментры источника дропа
    /// </summary>
    [System.Serializable]
    public class SourceBalance
    {
        /// <summary>
        /// Название источника - уникально для источника !!!(Используется в качесте ключа для элемента в бызе)
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Идентификатор источника. Указывать этот параментр не обязательно. Если id не указан, то он берётся из последнего резерва из 300 000 000 
        /// !!!(Используется в качесте ключа для элемента в бызе)
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Максимальное Здоровье источника
        /// </summary>
        public int MaxHealth { get; set; }

        /// <summary>
        /// Защита источника
        /// </summary>
        public float Defence { get; set; }

        /// <summary>
        /// Защита источника от урона (0.0f. to 1.0f.)
        /// </summary>
        public float DamageAbsorption { get; set; }

        public float DisplayName { get; set; }

        /// <summary>
        /// Период выпадения для некоторых источников, для многоразового появления какого то элемента 
        /// </summary>
        public float DropPeriod { get; set; }

        /// <summary>
        /// Время отведеннон на обновление источника. Если есть DropPeriod в данном периоде после его вызова будет выпадать dropdelement 
        /// </summary>
        public float RespawnTime { get; set; }

        /// <summary>
        /// Время взаимодействия c источником
        /// </summary>
        public float InteractTime { get; set; }

        public override string ToString()
        {
            return string.Format("HP: {0}, Defence: {1}, DamageAbsorption: {2} ", MaxHealth, Defence, DamageAbsorption);
        }
    }


}
