/*
 * Row types for crafting tables mapped by SQLite4Unity3d. CraftTableOld holds the old flat layout,
 * CraftTable rows link a recipe to one resource and its count, and CraftPivot rows hold a recipe's
 * level, workbench, time and result.
 */
using System.Collections.Generic;

namespace Game.DataBase
{
    /// <summary>
    /// Stored in LocalSattic DB
    /// !!!OBSOLATE!!!!!
    /// used for backward compatibility
    /// </summary>
    [System.Serializable, SQLite4Unity3d.Table("CraftTableOld")]
	public struct CraftRecordOld
	{
		public int item_id { get; set; }
		public int res_id { get; set; }
		public int res_count { get; set; }
		public int player_level { get; set; }
		public byte item_group { get; set; }
		public byte group_level { get; set; }
	}

    /// <summary>
    /// Stored in CSV file and imported to 
    /// </summary>
    [System.Serializable, SQLite4Unity3d.Table("CraftTable")]
    public struct CraftRecord
    {
        public int RecepieId { get; set; }
        public int ResourceId { get; set; }
        public int ResourceCount { get; set; }
    }

    /// <summary>
    /// Stored in CSV file and imported to 
    /// </summary>
    [System.Serializable, SQLite4Unity3d.Table("CraftPivot")]
    public struct CraftPivot : IEqualityComparer<CraftPivot>
    {
        public int RecepieId { get; set; }
        public int PlayerLevel { get; set; }
        public byte WorkbenchType { get; set; }
        public byte WorkbenchLevel { get; set; }
        public float Time { get; set; }
        public int ResultId { get; set; }
        public int ResultCount { get; set; }
        public float ResultChance { get; set; }

        public override string ToString()
        {
            return string.Format("[ RecepieId : {0}, ResultId {1}]", RecepieId, ResultId);
        }

        /// <summary>
        /// Comparer equality uses only RecepieId, so two pivots with RecepieId 5 but different
        /// ResultId count as equal. Passing an instance as the comparer, as to Distinct, keeps one
        /// row per recipe.
        /// </summary>
        public bool Equals(CraftPivot x, CraftPivot y)
        {
            return x.RecepieId == y.RecepieId;
        }

        public int GetHashCode(CraftPivot obj)
        {
            // The hash is the recipe id itself, which stays consistent with Equals.
            return obj.RecepieId;
        }
    }
}
