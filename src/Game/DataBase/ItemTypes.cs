// Item group of an item id (value = id / 1000000 - 10, DataBaseManager.IdToType).
namespace Game.DataBase
{
    public enum ItemTypes
    {
        None = 0,
        Supply = 1,
        Armour = 2,
        Weapon = 3,
        Consumable = 4,
        Constructions = 5,
        Feed = 6,
        Chest = 7,
        Crystals = 8,
        Destroy = 9
    }
}
