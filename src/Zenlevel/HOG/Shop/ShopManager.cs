using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using System.Collections.Generic;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;

namespace Zenlevel.HOG.Shop {

	/// <summary>
	/// Shop manager takes care of item packages that appear on the store. Only important when the shop get's over crowdedy
	/// Caches a dictionary with all possible instances of the itempack type. Given shop category caches may vary the cahce only happens inside the manager
	/// </summary>
	public class ShopManager : ASingleton<ShopManager>, IHOGInitializable {

		/// <summary>
		/// Null until Initialize runs, so GetAllItemPacksOfCategory needs Initialize first.
		/// </summary>
		Dictionary<ShopCategory, List<ShopItemPack>> itemPacksByCategory;


		#region IHOGInitializable implementation

		public void Initialize() {
			HogLog.LogRelease( "Initializing ShopManager" , LogChannel.Shop);
			CacheItemPacksByCategory();
		}

		#endregion

		/// <summary>
		/// Caches item packages in to a dictionary filtered by ShopCategory
		/// </summary>
		void CacheItemPacksByCategory() {
			itemPacksByCategory = new Dictionary<ShopCategory, List<ShopItemPack>>();
			List<ShopItemPack> allItemPacks = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);
			for ( int i = 0; i < allItemPacks.Count; i++ ) {
				// Packs with ShopCategory.None are left out. The others keep the database order
				// within their category.
				if ( allItemPacks[i].ShopCategory != ShopCategory.None ) {
					List<ShopItemPack> packList;
					if ( !itemPacksByCategory.TryGetValue( allItemPacks[i].ShopCategory, out packList ) ) {
						packList = new List<ShopItemPack>();
						itemPacksByCategory.Add( allItemPacks[i].ShopCategory, packList );
					}
					packList.Add( allItemPacks[i] );
				}
			}
		}

		/// <summary>
		/// Gets all ShopItemPacks of the given Category
		/// </summary>
		public List<ShopItemPack> GetAllItemPacksOfCategory( ShopCategory category ) {
			List<ShopItemPack> returnList;
			// Returns the cached list itself, so changes made by a caller change the cache. An
			// unknown category gets a new empty list.
			if( itemPacksByCategory.TryGetValue( category, out returnList ) ) {

			} else {
				returnList = new List<ShopItemPack>();
			}
			return returnList;
		}

		/// <summary>
		/// Attempts the purchase of the given shop item pack
		/// Variable callbacks are solved differently on IAP transactiosn, while regular transaction attempts have a callback, IAPTransactions do not
		/// </summary>
		/// <param name="pack">Pack to attempt purchase</param>
		/// <param name="onTransactionFinished">On transaction finished.</param>
		public void AttemptPurchase(ShopItemPack pack, Callback<ShopPurchaseAttemptVO> onTransactionFinished = null) {
			// IAP packs ignore onTransactionFinished, and their result comes through HogIAPManager
			// instead.
			if( pack.IsIAP ) {
				AttemptIAPPurchase( pack, onTransactionFinished );
			} else {
				AttemptRegularPurchase( pack, onTransactionFinished );
			}
		}

		/// <summary>
		/// Starts HOG store flow if ShopItemPack is marked as IAP
		/// </summary>
		void AttemptIAPPurchase( ShopItemPack pack, Callback<ShopPurchaseAttemptVO> onTransactionFinished ) {
			HogIAPManager.Instance.Purchase( pack.AppStoreProductId );
		}

		void AttemptRegularPurchase( ShopItemPack pack, Callback<ShopPurchaseAttemptVO> onTransactionFinished ) {

			Transaction transaction;

			GetDiscountedTransaction( pack, out transaction );

			bool purchaseSucess = TransactionManager.Instance.AttemptTransaction( transaction );

			// ShopPurchaseSignal is sent only on success, while the callback gets both outcomes.
			if( purchaseSucess ) {
				Signals.Get<ShopPurchaseSignal>().Dispatch( pack );
			}

			if( onTransactionFinished != null ) {
				onTransactionFinished( new ShopPurchaseAttemptVO( purchaseSucess ) );
			}
		}

		/// <summary>
		/// Gets or creates a discounted transaction for a shop item
		/// </summary>
		bool GetDiscountedTransaction( ITransactionable item, out Transaction transaction ) {
			// Always returns false, and the out value is the item's own transaction.
			bool discount = false;
			transaction = item.GetTransaction();
			return discount;
		}
	}

	public struct ShopPurchaseAttemptVO {
		public readonly bool Succesful;
		public readonly string ResultMessage;
        public readonly bool IsIAP;
        
        /// <summary>
        /// IsIAP defaults to false and the message to an empty string.
        /// </summary>
        public ShopPurchaseAttemptVO(bool success, bool isIAP = false,  string msg = "") {
			Succesful = success;
			ResultMessage = msg;
            IsIAP = isIAP;
		}
	}
}
