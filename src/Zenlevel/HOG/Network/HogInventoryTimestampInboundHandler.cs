/*
 * Compares the server's inventory timestamp with the one stored in the local player profile and
 * chooses one of three outcomes: upload local data, signal a conflict, or unlock transaction
 * traffic.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI.Network;
using Zenlevel.Logging;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(HogInventoryTimestampInboundHandler), typeof(HogInventoryTimestampModuleResponse))]
	public class HogInventoryTimestampInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (HogInventoryTimestampModuleResponse)gModule;

			HogLog.Log(string.Format("Local timestamp: {0}  Server Timestamp: {1}", ASingleton<ModelManager>.Instance.Player.ServerTimestamp, module.timestamp), 5);
			// A local timestamp above zero with a server timestamp of 0 means the server has no
			// data yet, so the client's inventory is sent up. Traffic is not unlocked here.
			if (ASingleton<ModelManager>.Instance.Player.ServerTimestamp > 0 && module.timestamp == 0) /// local store is valid, server is brandnew
			{
				HogLog.Log("[HogInventoryTimestampInboundHandler] Client timestamp != 0 && Server timestamp is 0! Sending client-side data payload. Hopefully it's a new account :D", 5);
				ASingleton<ModelManager>.Instance.Player.ResetPlayerInventoryFromClientData();
			}
			else if (module.timestamp != 0 && (ASingleton<ModelManager>.Instance.Player.ServerTimestamp == 0 || module.timestamp != ASingleton<ModelManager>.Instance.Player.ServerTimestamp)) ///	conflict, server is neither brandnew nor is local store valid
			{
				// A nonzero server timestamp with a local timestamp of 0, or one that differs from
				// it, raises PlayerProfileConflictSignal with both values, local first.
				Signals.Get<PlayerProfileConflictSignal>().Dispatch(ASingleton<ModelManager>.Instance.Player.ServerTimestamp, module.timestamp);
			}
			else ///	both have same timestamp, move along
			{
				// Reached when the two timestamps are equal, including both being 0.
				HogLog.Log("Local Data is in sync with Server, move along ...", 5);
				ASingleton<NetworkLayerManager>.Instance.UnlockTransactionTraffic(module.timestamp);
			}
		}
		
	}
}
