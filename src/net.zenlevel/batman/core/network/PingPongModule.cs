using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network
{
	/// <summary>
	/// Keep-alive: the client sends a PING, the server answers the same module as a PONG.
	/// </summary>
	public class PingPongModule : IModule
	{
		public const short ID = 3;

		public enum PingPongType : byte
		{
			PING = 0,
			PONG = 1
		}

		public PingPongType type = PingPongType.PING;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write((byte)type);
		}

		public void read(BigEndianBinaryReader reader)
		{
			type = (PingPongType)reader.ReadByte();
		}
	}
}
