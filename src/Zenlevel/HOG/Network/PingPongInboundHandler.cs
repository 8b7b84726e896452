/*
 * Handles ping-pong modules from the server by logging their type; the attribute registers this
 * handler with HogDispatcher for PingPongModule.
 */
using net.zenlevel.com.module;
using Zenlevel.Logging;

namespace Zenlevel.HOG.Network
{
	[HogDispatcherClass(typeof(PingPongInboundHandler), typeof(net.zenlevel.batman.core.network.PingPongModule))]
	public class PingPongInboundHandler : IModuleHandler
	{
		public void Handle(IModule gModule)
		{
			net.zenlevel.batman.core.network.PingPongModule module = (net.zenlevel.batman.core.network.PingPongModule)gModule;
			HogLog.Log("PingPong: " + module.type);
		}
	}
}
