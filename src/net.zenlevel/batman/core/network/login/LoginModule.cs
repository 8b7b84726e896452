using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network.login
{
	/// <summary>
	/// Opens the socket session with the login id and the login token of the HTTP login.
	/// </summary>
	public class LoginModule : IModule
	{
		public const short ID = 1;

		public string zenlevelId;
		public string apiToken;
		public string avatarId;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(zenlevelId);
			writer.Write(apiToken);
			writer.Write(avatarId);
		}

		public void read(BigEndianBinaryReader reader)
		{
			zenlevelId = reader.ReadString();
			apiToken = reader.ReadString();
			avatarId = reader.ReadString();
		}
	}
}
