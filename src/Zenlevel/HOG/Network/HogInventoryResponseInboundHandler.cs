using System.Text;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(HogInventoryResponseInboundHandler), typeof(HogInventoryModuleResponse))]
	public class HogInventoryResponseInboundHandler : IModuleHandler {
		public void Handle(IModule genModule) {
			var module = (HogInventoryModuleResponse)genModule;

			HogLog.Log("Overwriting local Inventory with server data. Payload:", 5);
			HogLog.Log(module.ToDebugString(), 5);

			/// Server told us what the client state should be after a complete transaction. 
			/// The client state is loaded from disk afterwards, since this might be the login transaction containing the 
			/// whole flat inventory plus timers and notifications, which the local profile can reset itself by.
			ASingleton<ModelManager>.Instance.Player.ResetPlayerInventoryFromServerData(module);

			// Unlocking comes only after the overwrite has been applied.
			ASingleton<NetworkLayerManager>.Instance.UnlockTransactionTraffic(module.timestamp);
		}
	}

	public static class HogInventoryModuleResponseExtensions
	{
		/// <summary>
		/// One line per item, timer and notification, ending with [EOF]. All three lists must be
		/// non-null.
		/// </summary>
		public static string ToDebugString(this HogInventoryModuleResponse response)
		{
			StringBuilder str = new StringBuilder();
			str.Append("[HogInventoryModuleResponse] Items: \n");
			for (int i = 0; i < response.items.Count; i++)
			{
				str.Append(response.items[i].ToDebugString()).Append("\n");
			}

			str.Append("Timers: \n");
			for (int i = 0; i < response.timers.Count; i++)
			{
				str.Append(response.timers[i].ToDebugString()).Append("\n");
			}

			str.Append("Notifications: \n");
			for (int i = 0; i < response.notifications.Count; i++)
			{
				str.Append(response.notifications[i].ToDebugString()).Append("\n");
			}

			str.Append("[EOF]");
			return str.ToString();
		}

		public static string ToDebugString(this InventoryItem item)
		{
			if (item == null)
			{
				return "[InventoryItem is null]";
			}

			string itemName = "[InventoryItem] Id: ";
			// Before ModelManager is initialized, only the value follows the label. After that, a
			// known item shows its name and an unknown one its id.
			if (ASingleton<ModelManager>.Instance.IsInitialized)
			{
				Item qt;
				if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Item>(item.itemId, out qt))
				{
					itemName += " " + qt.name;
				}
				else
				{
					itemName += item.itemId;
				}

			}
			itemName += ", Val: " + item.value;
			return itemName;
		}
	}
}
