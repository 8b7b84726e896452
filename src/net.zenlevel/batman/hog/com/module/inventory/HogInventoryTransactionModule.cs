using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// One transaction step to apply to the server inventory. inventoryType is 0 items, 1 timers,
	/// 2 notifications; transactionType is 1 add, 2 remove, 3 overwrite.
	/// </summary>
	public class HogInventoryTransactionModule : IModule
	{
		public const short ID = 112;

		public int inventoryType;
		public int transactionType;
		public int itemId;
		public long value;
		public long transactionId;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(inventoryType);
			writer.Write(transactionType);
			writer.Write(itemId);
			writer.Write(value);
			writer.Write(transactionId);
		}

		public void read(BigEndianBinaryReader reader)
		{
			inventoryType = reader.ReadInt32();
			transactionType = reader.ReadInt32();
			itemId = reader.ReadInt32();
			value = reader.ReadInt64();
			transactionId = reader.ReadInt64();
		}
	}

	/// <summary>
	/// Confirms the applied transaction with the inventory's new timestamp.
	/// </summary>
	public class HogInventoryTransactionModuleResponse : IModule
	{
		public const short ID = 113;

		public long transactionId;
		public long timestamp;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(transactionId);
			writer.Write(timestamp);
		}

		public void read(BigEndianBinaryReader reader)
		{
			transactionId = reader.ReadInt64();
			timestamp = reader.ReadInt64();
		}
	}
}
