using net.zenlevel.com.module;

namespace net.zenlevel.com.netdotnet
{
	/// <summary>
	/// Hands a module read from the socket to whatever handles its type.
	/// </summary>
	public interface IDispatcher
	{
		void Dispatch<T>(T module) where T : IModule;
	}
}
