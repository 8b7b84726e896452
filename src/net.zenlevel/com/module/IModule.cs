using net.zenlevel.com.netdotnet;

namespace net.zenlevel.com.module
{
	/// <summary>
	/// A message of the socket protocol. write puts the module id and then the body; read takes
	/// only the body, the id having been read by whoever picked the module.
	/// </summary>
	public interface IModule
	{
		void write(BigEndianBinaryWriter writer);
		void read(BigEndianBinaryReader reader);
	}
}
