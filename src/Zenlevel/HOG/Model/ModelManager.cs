using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.Transactions;
using Zenlevel.Logging;
using UnityEngine.Analytics;

namespace Zenlevel.HOG.Model {
	public class ModelManager: ASingleton<ModelManager> {
		public PlayerProfile Player { get; private set; }
		public ItemDatabase ItemDatabase { get; private set; }
		public UIElementRegistry UIElementRegistry { get; private set; }
		public bool IsInitialized { get; private set; }
		public bool IsFirstRun { get; private set; }

		/// <summary>
		/// Only the first call has any effect. Later calls are ignored, even when they pass a
		/// different database.
		/// </summary>
		public void Initialize(ItemDatabase itemDatabase) {
			if (IsInitialized)
				return;

			ItemDatabase    = itemDatabase;
			Player          = PlayerProfile.Retrieve(ItemDatabase);
			// Needs Player loaded, so it must follow Retrieve.
			VerifyHogBootstrap();
			UIElementRegistry = new UIElementRegistry();
			IsInitialized   = true;
		}

		/// <summary>
		/// Grants one bootstrap item when the inventory lacks it and marks this run as the first.
		/// When the item is already there, IsFirstRun stays false.
		/// </summary>
		private void VerifyHogBootstrap() {
			if (!Player.HasItem((int) ItemId.BootstrapModule, PlayerInventoryType.Inventory)) {
				UnityEngine.Analytics.Analytics.CustomEvent("mm_player_has_no_bootstrap_item");
				HogLog.LogRelease("Player has no HOG Bootstrap! Granting.", LogChannel.Initialization);

				/// Create reward
				var bootstrapReward = new Transaction();
				bootstrapReward.Credits.Add(new TransactionElement((int) ItemId.BootstrapModule, 1));

				/// Perform the transaction server-side. This is okay to do from the client, for it is not security relevant.
				/// It only makes absolute sense to client and server being in sync though, so just do that.
				TransactionManager.Instance.AttemptTransaction(bootstrapReward);

				/// Perform the client side demand transaction
				ItemPack bootstrapPack;
				if (ItemDatabase.TryGetItemById((int) ItemId.BootstrapModule, out bootstrapPack)) {
					// If the database lacks the item, only an error is logged. The server credit
					// above has already been attempted and IsFirstRun is still set.
					TransactionManager.Instance.AttemptTransaction(bootstrapPack.GetTransaction(1));
				} else {
					HogLog.LogError("Couldn't find HOG Bootstrap item!", -1);
				}
				IsFirstRun = true;
			}
		}
	}
}
