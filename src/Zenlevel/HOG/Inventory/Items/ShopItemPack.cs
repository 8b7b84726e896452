/*
 * Shop offer built on ItemPack. It adds a shop category, a price in a currency, display text and
 * sprite, and flags for video ad and debug packs. A non-empty app store product id marks it as an
 * in-app purchase. Its transaction credits the pack contents, debits the price from the currency's
 * item when a currency is set, and debits one ad token for video ad packs.
 */
using Zenlevel.Logging;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Shop;
using UnityEngine;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Ads;

namespace Zenlevel.HOG.Inventory.Items
{
	public class ShopItemPack : ItemPack, ICustomSpriteOwner
	{

		[SerializeField]
		private ShopCategory shopCategory;

		[SerializeField]
		private CurrencyType currency = CurrencyType.None;

		[SerializeField]
		private int price = 0;
		
		[SerializeField]
		private string appStoreProductId = null;
		
		[SerializeField]
		private string optionalTextLocaId = null;

		[ObjectName( typeof(Sprite) ), SerializeField]
		private string customSprite = null;

		[SerializeField]
		private bool isVideoAdPack = false;
		
		[SerializeField]
		private bool isDebugPack = false;

        /// <summary>
        /// Item id of the ad token charged for a video ad pack; -1 means none.
        /// </summary>
        [ForeignKey(typeof(AdToken)), SerializeField]
	    private int tokenToDeduce = -1;

        public bool IsIAP
		{
			get { return !string.IsNullOrEmpty(appStoreProductId); }
		}

		public string AppStoreProductId
		{
			get { return appStoreProductId; }
		}

		public int Price
		{
			get { return price; }
		}

		public CurrencyType Currency
		{
			get { return currency; }
		}

		public ShopCategory ShopCategory
		{
			get { return shopCategory; }
		}
		
		public string CustomSpriteName
		{
			get { return customSprite; }
		}
		
		public bool IsDebugPack
		{
			get { return isDebugPack; }
		}

		public bool IsVideoAdPack
		{
			get { return isVideoAdPack; }
		}

	    public int TokenToDeduce
	    {
	        get { return tokenToDeduce; }
	    }
		
		public string OptionalTextLocaId
		{
			get { return optionalTextLocaId;}
		}
		
		/// <summary>
		/// Replaces the base transaction entirely. The pack's own Id is not debited here even when
		/// Consumable is set, and multiplier does not scale anything.
		/// </summary>
		public override Transaction GetTransaction(int multiplier = 1)
		{
			Transaction tx = new Transaction();

			for(int i = 0; i < packageContents.Count; i++)
			{
				tx.Credits.Add(new TransactionElement(packageContents[i].Item, packageContents[i].Value));
			}
			
			if(Currency != CurrencyType.None)
			{
				tx.Debits.Add(new TransactionElement(Currency.GetItemId(), price));
			}

            // Both conditions must hold: a video ad pack with no token id set charges no token.
            if (isVideoAdPack && tokenToDeduce != -1)
                tx.Debits.Add(new TransactionElement(tokenToDeduce, 1));

			return tx;
		}
	}
}
