/*
 * Armour item data: it extends the shared BaseItem id and name with the IEquipable slot,
 * durability and stamina values, plus defence, absorption, run speed and extra inventory and quick
 * slots.
 */
namespace Game.DataBase
{
    public class Armour : BaseItem, IEquipable
    {
        public Armour() { }

        #region IEquipable implementation
        public GameItems.EquipReference EquipReference { get; set; }
        public int Durability { get; set; }
        public float StaminaFactor { get; set; }
        #endregion

        public float Defense { get; set; }
        public float DamageAbsorption { get; set; }
        public float RunSpeed { get; set; }
        public int BonusInventorySlots { get; set; }
        public int BonusQuickSlots { get; set; }
    }
}
