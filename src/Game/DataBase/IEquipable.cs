// An item that takes an equipment slot (Armour, Supply, Weapon).
namespace Game.DataBase
{
    public interface IEquipable
    {
        GameItems.EquipReference EquipReference { get; set; }
        int Durability { get; set; }
        float StaminaFactor { get; set; }
    }
}
