/*
 * Serializable ScriptableObject record of an item's id, name, type, quantity and flags. The
 * constructors give placeholder defaults, and every field except timestamp can be changed through
 * its property.
 */
namespace Zenlevel.HOG.Inventory.Items
{
	public class Item : UnityEngine.ScriptableObject, IItem
	{
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private int id = -1;

		[UnityEngine.SerializeField]
		private string itemName;

		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private ItemType type;

		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private long quantity;

		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private bool unavailable;

		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private bool dirty;

		/// <summary>
		/// Only a getter exists and nothing in this class writes it, so its value comes from
		/// serialized data alone.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private long timestamp;

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public string ItemName
		{
			get { return itemName; }
			set { itemName = value; }
		}

		public ItemType Type
		{
			get { return type; }
			set { type = value; }
		}

		public long Quantity
		{
			get { return quantity; }
			set { quantity = value; }
		}
		
		public bool Unavailable
		{
			get { return unavailable; }
			set { unavailable = value; }
		}
		
		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}

		public long Timestamp
		{
			get { return timestamp; }
		}

		/// <summary>
		/// The defaults mark an empty item: id -1 and quantity -1. The item database treats id -1
		/// as never found.
		/// </summary>
		public Item()
		{
			Id = -1;
			ItemName = "EmptyItem";
			Type = ItemType.None;
			Quantity = -1;
		}

		public Item(ItemType type)
		{
			Id = -1;
			ItemName = "EmptyItem";
			Type = type;
			Quantity = -1;
		}

		/// <summary>
		/// Quantity still starts at -1 here. Callers such as the database's GetNewItem set it
		/// afterwards on their copy.
		/// </summary>
		public Item(int id, ItemType type, string name = "EmptyItem")
		{
			Id = id;
			ItemName = name;
			Type = type;
			Quantity = -1;
		}
	}
}
