using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.time
{
	/// <summary>
	/// Asks for the server's clock.
	/// </summary>
	public class HogServerTimeModule : IModule
	{
		public const short ID = 100;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
		}

		public void read(BigEndianBinaryReader reader)
		{
		}
	}

	/// <summary>
	/// The server's clock in milliseconds since 1970-01-01 UTC.
	/// </summary>
	public class HogServerTimeModuleResponse : IModule
	{
		public const short ID = 101;

		public long time;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(time);
		}

		public void read(BigEndianBinaryReader reader)
		{
			time = reader.ReadInt64();
		}
	}
}
