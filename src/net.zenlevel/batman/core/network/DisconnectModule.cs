using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network
{
	/// <summary>
	/// Sent by the server right before it closes the connection.
	/// </summary>
	public class DisconnectModule : IModule
	{
		public const short ID = 4;

		public string reason;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(reason);
		}

		public void read(BigEndianBinaryReader reader)
		{
			reason = reader.ReadString();
		}
	}
}
