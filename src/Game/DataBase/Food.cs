/*
 * Food item data: a BaseItem with the food, health, water and energy amounts it restores.
 */
namespace Game.DataBase
{
    [System.Serializable]
    public class Food : BaseItem
    {
        public Food() { }

        public int FoodRegen { get; set; }

        public int HealthRegen { get; set; }

        public int WaterRegen { get; set; }

        public float EnergyRegen { get; set; }
    }
}
