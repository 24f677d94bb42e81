/*
 * Chest item data: a BaseItem plus its Capasity value.
 */
namespace Game.DataBase
{
	public class Chest : BaseItem
	{
        public Chest() { }
		public int Capasity { get; set; }
	}
}
