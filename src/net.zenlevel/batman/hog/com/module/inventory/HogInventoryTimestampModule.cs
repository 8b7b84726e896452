using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// Asks for the timestamp of the inventory the server holds for the player.
	/// </summary>
	public class HogInventoryTimestampModule : IModule
	{
		public const short ID = 110;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
		}

		public void read(BigEndianBinaryReader reader)
		{
		}
	}

	/// <summary>
	/// The server inventory's timestamp; 0 when the server holds no inventory for the player yet.
	/// </summary>
	public class HogInventoryTimestampModuleResponse : IModule
	{
		public const short ID = 111;

		public long timestamp;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(timestamp);
		}

		public void read(BigEndianBinaryReader reader)
		{
			timestamp = reader.ReadInt64();
		}
	}
}
