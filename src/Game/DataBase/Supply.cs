/*
 * Supply item data: an equipable BaseItem with damage, defence penetration and attack type like
 * Weapon, plus an InteractDiscrease value.
 */
namespace Game.DataBase
{
    public class Supply : BaseItem, IEquipable
    {
        /// <summary>
        /// Only DefensePenetration and Damage have explicit backing fields, and only
        /// _defensePenetration is marked SerializeField; the other properties are auto-properties.
        /// </summary>
        [UnityEngine.SerializeField] private float _defensePenetration;
        public float _damage;

        public Supply() { }

        #region IEquipable impementation

        public float DefensePenetration {
            get { return _defensePenetration; }
            set { _defensePenetration = value; }
        }

        public float Damage {
            get { return _damage; }
            set { _damage = value; }
        }

        public GameItems.AttackType AttackType { get; set; }

        public GameItems.EquipReference EquipReference { get; set; }

        public int Durability { get; set; }

        public float StaminaFactor { get; set; }
        #endregion

        public float InteractDiscrease { get; set; }
    }
}
