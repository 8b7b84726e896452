/*
 * When the server confirms a transaction, it logs the id, removes the step with that transaction
 * id from the player profile, and unlocks transaction traffic with the timestamp the server
 * returned.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {	
	[HogDispatcherClass(typeof(Zenlevel.HOG.Network.HogInventoryTransactionInboundHandler), typeof(HogInventoryTransactionModuleResponse))]
	public class HogInventoryTransactionInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (HogInventoryTransactionModuleResponse)gModule;

			HogLog.Log(string.Format("Transaction ID {0} successful",module.transactionId), 5);
			ASingleton<ModelManager>.Instance.Player.RemoveTransactionStep(module.transactionId);
			ASingleton<NetworkLayerManager>.Instance.UnlockTransactionTraffic(module.timestamp);
		}
		
	}
}
