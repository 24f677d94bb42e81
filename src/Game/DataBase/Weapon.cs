/*
 * Weapon item data: an equipable BaseItem whose damage, defence penetration and attack type live
 * in Unity-serialized fields. The range-weapon aiming values are stored as auto-properties.
 */
namespace Game.DataBase
{
    [System.Serializable]
    public class Weapon : BaseItem, IEquipable
    {
        /// <summary>
        /// This field is private but marked SerializeField, and _damage is public, so all three
        /// fields are serialized by Unity and editable in the Inspector. The IEquipable
        /// auto-properties and the range values are not serialized.
        /// </summary>
        [UnityEngine.SerializeField] private float _defensePenetration;
        public float _damage;
        [UnityEngine.SerializeField] private GameItems.AttackType _attackType;

        public Weapon() { }

        #region IEquipable impementation

        /// <summary>
        /// EquipReference, Durability and StaminaFactor satisfy IEquipable as plain
        /// auto-properties.
        /// </summary>
        public GameItems.EquipReference EquipReference { get; set; }

        public int Durability { get; set; }

        public float StaminaFactor { get; set; }

        public float DefensePenetration {
            get
            {
                return _defensePenetration;
            }
            set
            {
                _defensePenetration = value;
            }
        }

        public float Damage {
            get
            {
                return _damage;
            }
            set
            {
                _damage = value;
            }
        }

        public GameItems.AttackType AttackType {
            get
            {
                return _attackType;
            }

            set
            {
                _attackType = value;
            }
        }

        #endregion

        /// <summary>
        /// [RangeWeaponOnly] Automatically target enemy radius
        /// </summary>
        public float AimRadius { get; set; }

        /// <summary>
        /// Weapon effective attack range
        /// </summary>
        public float AttackRange { get; set; }

        /// <summary>
        /// [RangeWeapon Only] Approve fire to target
        /// </summary>
        public int TargetLock { get; set; }

        /// <summary>
        /// Keeps the BaseItem prefix and fields and appends EquipReference, Damage and AttackType;
        /// AimRadius, AttackRange and TargetLock are not printed.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[BaseItem: Id={0}, Name={1},  GetExp={2}, StackCount={3}, EquipReference = {4}, Damage = {5},AttackType = {6} ]",
                Id,
                Name,
                GetExp,
                StackCount,
                EquipReference,
                Damage,
                AttackType
                );
        }
    }
}
