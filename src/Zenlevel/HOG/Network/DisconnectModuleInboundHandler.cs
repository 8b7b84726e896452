/*
 * Handles a DisconnectModule from the server by logging its reason as a network warning and asking
 * the NetworkLayerManager singleton to reconnect.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using net.zenlevel.batman.core.network;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(DisconnectModuleInboundHandler), typeof(DisconnectModule))]
	public class DisconnectModuleInboundHandler : IModuleHandler {
		public void Handle(IModule genModule) {
			var module = (DisconnectModule)genModule;
			HogLog.LogWarning("Disconnected from batman! Reason " + module.reason, LogChannel.Network);

			ASingleton<NetworkLayerManager>.Instance.Reconnect();		
		}
	}
}
