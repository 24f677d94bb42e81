/*
 * Inventory rows: InventoryRecord holds one stack of an item with its count, equipped count,
 * durability, pickup flag and recovery time, keyed by an auto-increment primary key for
 * SQLite4Unity3d. ChestRecord adds the id of the chest handler holding it. Copy makes a detached
 * record, while the + operators merge counts into the left record in place.
 */
#region

using System;
using SQLite4Unity3d;
using GALMEZA.Patterns;

#endregion

namespace Game.DataBase
{

	[System.Serializable]
	public class InventoryRecord
	{
        [UnityEngine.SerializeField]
		private string _name;
		[UnityEngine.SerializeField]
		private int _id;
		[UnityEngine.SerializeField]
		public System.DateTime _recoveryTime;

		public InventoryRecord()
		{
		}

		/// <summary>
		/// Only Id and Count are set; Name stays null and the other fields keep their defaults.
		/// </summary>
		public InventoryRecord(int id, int count)
		{
			Id = id;
			Count = count;
		}

		public string Name {
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		[AutoIncrement, PrimaryKey]
		public int Id {
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

        [UnityEngine.SerializeField]
        public int _count;
		public int Count {
			get
			{
				return _count;
			}
			set
			{
				_count = value;
			}
		}
        #region Equipment
        [UnityEngine.SerializeField]
        public int _equipedCount;
		public int EquipedCount {
			get
			{
				return _equipedCount;
			}
			set
			{
				_equipedCount = value;
			}
		}
		[UnityEngine.SerializeField]
		public int _durability;
		public int Durability {
			get
			{
				return _durability;
			}
			set
			{
				_durability = value;
			}
		}
        #endregion
        [UnityEngine.SerializeField]
		public bool _pickuped;
		public bool Pickuped {
			get
			{
				return _pickuped;
			}
			set
			{
				_pickuped = value;
			}
		}

		public System.DateTime RecoveryTime {
			get
			{
				return _recoveryTime;
			}
			set
			{
				_recoveryTime = value;
			}
		}

		/// <summary>
		/// Copies every property one by one, so the result can be changed without touching the
		/// source record.
		/// </summary>
		public static InventoryRecord Copy(InventoryRecord copy)
		{
			return new InventoryRecord 
			{ 
			    Id = copy.Id, 
			    Count = copy.Count, 
			    Durability = copy.Durability,
			    Name = copy.Name, 
			    RecoveryTime = copy.RecoveryTime,
			    Pickuped = copy.Pickuped,
				EquipedCount = copy.EquipedCount
			};
		}

		/// <summary>
		/// Instance form of the static Copy with the same property list; both lists need updating
		/// when a property is added.
		/// </summary>
		public InventoryRecord Copy()
		{
			return new InventoryRecord 
			{ 
			    Id = this.Id, 
			    Count = this.Count, 
			    Durability = this.Durability,
			    Name = this.Name, 
			    RecoveryTime = this.RecoveryTime,
			    Pickuped = this.Pickuped,
				EquipedCount = this.EquipedCount
			};
		}

		/// <summary>
		/// Merges stacks by mutating rec1: Count 3 plus Count 2 leaves rec1 itself at Count 5 and
		/// returns it. rec2 is unchanged, and differing Ids throw.
		/// </summary>
		public static InventoryRecord operator +(InventoryRecord rec1, InventoryRecord rec2)
		{
			if (rec1.Id != rec2.Id)
				throw new Exception("Cant add Records with defferent id");
			rec1.Count += rec2.Count;
			return rec1;
		}

		public override string ToString()
		{
			return string.Format("Id = {0}, Count = {1}, Durability = {2}, Name = {3}, RecoveryTime = {4}, Pickuped = {5} ", 
			                     Id, 
			                     Count,
			                     Durability, 
			                     Name, 
			                     RecoveryTime,
			                     Pickuped
			                    );
		}

        public void OnValidate()
        {
            Id = _id;
        }
	}
    public class ChestRecord : InventoryRecord
    {
        public ChestRecord() 
        { 
        }

        /// <summary>
        /// A null record gives null. Otherwise Pickuped is forced to true, and RecoveryTime and
        /// EquipedCount are not carried over.
        /// </summary>
        public static ChestRecord FromInventoryRecord(InventoryRecord record, int handlerId)
        {
            if (record == null)
                return null;
            return new ChestRecord { Name = record.Name, Count = record.Count, Id = record.Id, Durability = record.Durability, Pickuped = true, HandlerId = handlerId};
        }

        /// <summary>
        /// The same in-place merge as the base operator, declared so that adding two ChestRecord
        /// values yields a ChestRecord.
        /// </summary>
        public static ChestRecord operator +(ChestRecord rec1, ChestRecord rec2)
        {
            if (rec1.Id != rec2.Id)
                throw new Exception("Cant add Records with defferent id");
            rec1.Count += rec2.Count;
            return rec1;
        }

        public int HandlerId { get; set; }

        public override string ToString()
        {
            return string.Format("[InventoryDB_Record: ItemID={0}, name={1},  count={2}, durability={3}, handlerId = {4}",
                Id,
                Name,
                Count,
                Durability,
                HandlerId
                );
        }
    }
}
