// The equipment slot an item takes; stored on item rows by name.
namespace GameItems {
    public enum EquipReference
    {
        None,
        Weapon,
        Supply,
        Armour
    }
}
