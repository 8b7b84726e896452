/*
 * Handles the server's reply after its inventory was overwritten with client data. It logs the new
 * timestamp and unlocks transaction traffic with it. Local inventory is left untouched.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI.Network;
using Zenlevel.Logging;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {	
	[HogDispatcherClass(typeof(Zenlevel.HOG.Network.HogOverrideInventoryInboundHandler), typeof(HogOverrideInventoryModuleResponse))]
	public class HogOverrideInventoryInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (HogOverrideInventoryModuleResponse)gModule;

			HogLog.Log(string.Format("Server data restored with client info, new timestamp is {0}", module.timestamp), 5);
			ASingleton<NetworkLayerManager>.Instance.UnlockTransactionTraffic(module.timestamp);
		}
		
	}
}
