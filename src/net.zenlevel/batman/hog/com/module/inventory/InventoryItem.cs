using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// One inventory entry on the wire: an int32 item id and an int64 value.
	/// </summary>
	public class InventoryItem
	{
		public int itemId;
		public long value;

		public InventoryItem(int itemId, long value)
		{
			this.itemId = itemId;
			this.value = value;
		}

		public static void Write(BigEndianBinaryWriter writer, InventoryItem item)
		{
			writer.Write(item.itemId);
			writer.Write(item.value);
		}

		public static InventoryItem Read(BigEndianBinaryReader reader)
		{
			return new InventoryItem(reader.ReadInt32(), reader.ReadInt64());
		}
	}
}
