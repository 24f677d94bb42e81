// Material of a hit object (picks the hit particles).
namespace GameItems {
    public enum DamageType
    {
        Tree,
        Rock,
        Animal
    }
}
