// How a weapon attacks; stored on Weapon/Supply rows by name.
namespace GameItems {
    public enum AttackType
    {
        Melee,
        Spear,
        Bow,
        Bucket,
        Fishing
    }
}
