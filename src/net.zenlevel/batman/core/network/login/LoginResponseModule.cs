using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network.login
{
	/// <summary>
	/// The server's answer to a LoginModule; entityId is the player's numeric id on the server.
	/// </summary>
	public class LoginResponseModule : IModule
	{
		public const short ID = 2;

		public enum LoginState : byte
		{
			LOGIN_OK = 0,
			LOGIN_FAILED = 1
		}

		public LoginState state;
		public long entityId;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write((byte)state);
			writer.Write(entityId);
		}

		public void read(BigEndianBinaryReader reader)
		{
			state = (LoginState)reader.ReadByte();
			entityId = reader.ReadInt64();
		}
	}
}
