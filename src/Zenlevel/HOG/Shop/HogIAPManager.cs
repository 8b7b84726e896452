using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System;
using DG.Tweening;
using Zenlevel.Loca;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Source.Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Logging;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Inventory;
using BestHTTP;
using net.zenlevel.com.module;
using Zenlevel.HOG.Transactions;
using Source.Zenlevel.HOG.Tracking;

namespace Zenlevel.HOG.Shop {
	/// <summary>
	/// HOG IAP manager inherits from Unity's IAP IStoreListener, singleton and a custom IHogInitializable to be initializable from the loader
	/// </summary>
	public class HogIAPManager : ASingleton<HogIAPManager>, IStoreListener,IHOGInitializable {
		
		/// <summary>
		/// For debug purposes lets us disable payment validation
		/// </summary>
		[SerializeField]
		bool disablePlaymentValidation = false;

		/// <summary>
		/// Max number of retries for socket sending attempt
		/// </summary>
		[SerializeField]
		int maxPurchaseRetries = 10;

		IStoreController controller;

		readonly Dictionary<string, Product> pendingPurchases = new Dictionary<string, Product>();
		
		/// <summary>
		/// collections of Purchaseable item packs, unsorted
		/// </summary>
		readonly List<ShopItemPack> itemPacks = new List<ShopItemPack>();

		/// <summary>
		/// Initialization status
		/// </summary>
		bool initialized = false;

		public bool Initialized { get { if ( !initialized ) InitStore(); return initialized; } }

		string receipt;
		string signature;
		string store;

		#region IHOGInitializable implementation
		/// <summary>
		/// Used by HOG loader to initialize this object
		/// </summary>
		public void Initialize () {
			InitStore();
		}
		#endregion

		/// <summary>
		/// Initializes store
		/// </summary>
		public void InitStore() {

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			//- Take all Item packs in game
			var entities = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>( ItemType.ShopItemPack );

			for ( int i = 0; i < entities.Count; i++ )  {

				//Filter by IAP mark on the SO
				if ( entities[ i ].IsIAP ) {
					itemPacks.Add( entities[ i ] );
					//Unity IAP configuration wants it's products to have no knowledge of Apple app store and Google play store Ids, uses arbitrary name
					builder.AddProduct( entities[ i ].AppStoreProductId, ProductType.Consumable );
				}
			}

			UnityPurchasing.Initialize(this,builder);
		}

		/// <summary>
		/// Start a purchase
		/// </summary>
		public void Purchase( string productId ) {

			if( ( ModelManager.Instance.Player.AuthenticationProvider != AuthenticationProvider.Guest && global::Facebook.Unity.FB.IsInitialized && !global::Facebook.Unity.FB.IsLoggedIn ) || ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Guest ) {
				var props = new Source.Zenlevel.HOG.UI.Metagame.ConfirmationPopupProperties();
				props.MessageLocaId = "ui.shop.facebook.notconnected";
				UIManager.Instance.OpenDialog<ConfirmationPopupProperties>( "ConfirmationPopup" ,props );
			} else {

				HogLog.Log( string.Format( "Start purchase of productId {0}", productId ), LogChannel.Shop );
				Signals.Get<ShowLockPanelSignal>().Dispatch( Localization.GetLocaText( "shop.message.please.wait" ) );
				var metaData = FetchProductMetadata(productId);
				TrackingRelay.LogInitiatedCheckoutEvent(productId, 1,true,metaData.isoCurrencyCode,(double)metaData.localizedPrice); //we're using the item id as the content id so that the skus sent on purchase completed happen to match

				controller.InitiatePurchase( productId );
			}
		}

		/// <summary>
		/// Fetches the product metadata.
		/// </summary>
		/// <returns>The product metadata.</returns>
		/// <param name="productId">Product identifier.</param>
		public ProductMetadata FetchProductMetadata( string productId ) {

			if ( !Initialized || controller.products == null )
			{
				return null;
			}
			else {
				foreach ( Product element in controller.products.set )
				{
					if ( element.definition.id.Equals( productId ) )
					{
						return element.metadata;
					}
				}
				HogLog.LogWarning( string.Format( "Product not {0} not found", productId ), LogChannel.Shop );
				return null;
			}
		}

		#region IStoreListener implementation
		/// <summary>
		/// Hooked unity function
		/// Invoked when initialization fails
		/// </summary>
		/// <param name="error">Error.</param>
		public void OnInitializeFailed (InitializationFailureReason error) {
			HogLog.LogWarning( error.ToString(), LogChannel.Shop );
		}

		//Here for debug purposes
		IEnumerator ForceBatmanTransaction( IModule module ) {
			int retries = 0;
			while ( !NetworkLayerManager.Instance.IsSocketConnected() ) {
				retries++;
				if ( retries > maxPurchaseRetries ) {
					break;
				}
				yield return new WaitForSeconds( 1f );
			}
			NetworkLayerManager.Instance.SocketWrite( module );
		}

		/// <summary>
		/// Processes IAP receipt
		/// </summary>
		/// <param name="purchasedProduct">Purchased product.</param>
		PurchaseProcessingResult ProcessReceipt( Product purchasedProduct ) {

			if ( purchasedProduct.hasReceipt ) {

				//IAP default receipt is  too string based, we need a parseable representation
				//Others properties including transaction Id can also be acquired by deserializing
				var productData = new JSONObject ( purchasedProduct.receipt, -2, false, false );
				HogLog.Log( string.Format( "Purchase of productID {0} on {1} store successful, validating receipt with Batman ",
				                           purchasedProduct.definition.id, productData[ "Store" ] ),LogChannel.Shop  );
				HogLog.Log( string.Format( "Receipt : {0}", purchasedProduct.receipt ), LogChannel.Shop  );

				if ( productData["Store"].str.Equals("AppleAppStore" ) ) {
					string testReceipt = productData["Payload"].str;
					if ( !pendingPurchases.ContainsKey( testReceipt ) ) {
						pendingPurchases.Add(testReceipt, purchasedProduct);
					}
					HogLog.Log( testReceipt, LogChannel.Shop  );

					if ( disablePlaymentValidation ) {
						//Validation bypass
						ConfirmPendingPurchase( testReceipt, true );
						return PurchaseProcessingResult.Complete;
					}

					store = "itunes";
					receipt = testReceipt;
					//Storing vars, external HOG call
					ValidateReceipt();
				} else if ( productData["Store"].str.Equals("GooglePlay" ) ) {
					//Google play store payload holds multiple sets of data, including a signature field with a valid receipt nested within
					//Thus we must parse the payload field of the above receipt to get the receipt itself 
					var cleanReceipt = System.Text.RegularExpressions.Regex.Unescape( productData["Payload"].str );
					var receiptData = new JSONObject( cleanReceipt, -2, false, false );
					var test = receiptData["json"].str.Replace( "\\", string.Empty );

					if ( !pendingPurchases.ContainsKey( test ) ) {
						pendingPurchases.Add(test, purchasedProduct);
					}

					HogLog.Log( test, LogChannel.Shop );

					if ( disablePlaymentValidation ) {
						//Validation form the store no longer matters to IAP system, thus we acknowledge the purchase 
						ConfirmPendingPurchase(test ,true);
						return PurchaseProcessingResult.Complete;
					}

					receipt = test;
					store = "playstore";
					signature = receiptData["signature"].str.Replace( "\\", string.Empty );
					ValidateReceipt();
				} else {

					if ( !pendingPurchases.ContainsKey( productData["Payload"].str) ) {
						pendingPurchases.Add(productData["Payload"].str, purchasedProduct);
					}

					//Fake 'purchase succesful' to user delay as fake receipts are validated immediatly
					Sequence validationSequence = DOTween.Sequence();
					validationSequence.AppendInterval(1f);
					validationSequence.AppendCallback(() => {
						ConfirmPendingPurchase( productData["Payload"].str, true );
					});
				}
			} else {

				HogLog.LogWarning( "No receipt found on purchase!.", LogChannel.Shop );
				Signals.Get<HideLockPanelSignal>().Dispatch();
				return PurchaseProcessingResult.Complete;
			}
			return PurchaseProcessingResult.Pending;
		}

		#region IStoreListener implementation

		/// <summary>
		/// Hooked unity function, so this can be subscribed to Unity IAP events
		/// </summary>
		/// <param name="e">purchase event args from unit.</param>
		public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e) {
			return ProcessReceipt(e.purchasedProduct); 
		}
		#endregion
		#endregion

		void ValidateReceipt() {
			//Requesting a auth token from HOG
			var authProvider = ModelManager.Instance.Player.AuthenticationProvider;
			NetworkLayerManager.Instance.AuthenticatePayment( authProvider, OAuthLoginRequestFinished );
		}

		/// <summary>
		/// Authentication request origial assynch callback. This means we cann't start validation at the same time since we don't have
		/// the auth token on time
		/// </summary>
		void OAuthLoginRequestFinished( HTTPRequest originalrequest, HTTPResponse response ) {
			if ( response == null ) {
				PaymentValidationFailed(
					"No Response",
					"shop.warning.error"
				);
				return;
			}
			if ( response.StatusCode != 200 ) {
				PaymentValidationFailed(
					string.Format( "{0}:{1}", response.StatusCode, System.Text.Encoding.UTF8.GetString( response.Data ) ),
					"shop.warning.error"
				);
				return;
			}
			HogLog.Log( "Response Status:" + response.StatusCode + ":" + response.Message, LogChannel.SocialHTTP );
			AuthCode authCode = JsonUtility.FromJson<AuthCode>(System.Text.Encoding.UTF8.GetString( response.Data ));
			//Start Batman transaction with the receipt and the generic auth hash
			//call back handles final tasks
			StartCoroutine(
				NetworkLayerManager.Instance.ValidateReceipt(
					authCode.code,
					store,
					receipt,
					signature,
					OnPaymentValidation
				)
			);
		}

		void OnPaymentValidation( bool valid ) { ConfirmPendingPurchase( receipt, valid ); }

		void PaymentValidationFailed( string reason, string message ) {
			HogLog.LogWarning( reason, LogChannel.Shop );
			var props = new Source.Zenlevel.HOG.UI.Metagame.ConfirmationPopupProperties();
			props.MessageLocaId = message;
			props.AcceptAction = () => {
				//Empty this should show the fail popup and thus nothing needs to happen	
			};
			UIManager.Instance.OpenDialog<ConfirmationPopupProperties>( "ConfirmationPopup", props );
			Signals.Get<HideLockPanelSignal>().Dispatch();
		}

		/// <summary>
		/// Confirms the pending purchase.
		/// </summary>
		/// <param name="receipt">Receipt.</param>
		/// <param name="valid">If set to <c>true</c> valid.</param>
		public void ConfirmPendingPurchase(string receipt, bool valid) {

			Product product = null;

			if ( !valid && pendingPurchases.TryGetValue(receipt, out product) ) {
				HogLog.LogWarning(
					String.Format( "Receipt : {0} is not valid or validation failed.", receipt ),
					LogChannel.Shop
				);
				Signals.Get<HideLockPanelSignal>().Dispatch();

				TrackingRelay.LogPurchasedCancelledEvent(1,product.definition.type.ToString(),product.definition.id,product.metadata.isoCurrencyCode,(double)product.metadata.localizedPrice,"Reeipt Validaton Failed");
			} else {
				HogLog.Log( string.Format("Receipt {0} validated with batman ",receipt) , LogChannel.Shop );

				if ( pendingPurchases.TryGetValue(receipt, out product) ) {

					var itemPack = itemPacks.Find( ( ShopItemPack e )=> {
						return e.AppStoreProductId.Equals( product.definition.id );
					} );

					if ( itemPack != null && TransactionManager.Instance.AttemptTransaction( itemPack.GetTransaction() ) ) {
						//Tell receipt validator that this cool purchase is complete
						//receipt has been validated externally by HOG
						HogLog.LogRelease( "disablePlaymentValidation => " + disablePlaymentValidation, LogChannel.Shop );

						if ( !disablePlaymentValidation ) {
                            Product p = controller.products.WithID(product.definition.id);
                            HogLog.LogRelease( "Cached product " + product.Log(), LogChannel.Shop );
                            if (p != null)
                            {
                                HogLog.LogRelease("IAP product " + p.Log(), LogChannel.Shop);
                                controller.ConfirmPendingPurchase( p );
                            }
						}
						
						pendingPurchases.Remove(receipt);

						TrackingRelay.LogPurchasedEvent(1,product.definition.type.ToString(),product.definition.id,product.metadata.isoCurrencyCode,(double)product.metadata.localizedPrice);

						if ( gameObject.activeInHierarchy ) {
							AnimatePurchase( itemPack );
						}
					}

				} else {
					HogLog.LogWarning( String.Format( "Receipt {0} not Found on pending purchases", receipt ), LogChannel.Shop );
				}

				Signals.Get<HideLockPanelSignal>().Dispatch();
			}
		}

		/// <summary>
		/// Animates the purchase.
		/// </summary>
		void AnimatePurchase( ShopItemPack itemPack ) {
			Item testItem;

			for ( int i = 0; i < itemPack.PackageContents.Count; i++ ) {
				if( ModelManager.Instance.ItemDatabase.TryGetItemById( itemPack.PackageContents[ i ].Item, out testItem ) ) {
					//Block UI during currency animations
					Signals.Get<Zenlevel.HOG.UI.BlockSignal>().Dispatch( false );
					//If we are dealing with a wallet, we animate the currency from the wallet itself
					if ( testItem.Type == ItemType.Wallet ) {

						var flyEle = new FlyingElementVO() {
							AmountDelta = itemPack.PackageContents[ i ].Value,
							Origin = UIManager.Instance.MainCanvas.GetComponent<RectTransform>(),
							IgnoreResourceAnimation = true,
							Item = testItem,
							Currency = (testItem as Wallet).CurrencyType,
							Splash = true,
							ElementFinishedAnimating = ( FlyingElementVO e ) => {
								Signals.Get<Zenlevel.HOG.UI.UnblockSignal>().Dispatch();
							}
						};

						Signals.Get<AnimateCurrencyAddSignal>().Dispatch( flyEle );

					} else {
						var flyEle = new FlyingElementVO() {
							AmountDelta = itemPack.PackageContents[ i ].Value,
							Origin = UIManager.Instance.MainCanvas.GetComponent<RectTransform>(),
							Destination = UIManager.Instance.MainCanvas.GetComponent<RectTransform>(),
							PingWhenFinished = false,
								ElementFinishedAnimating = ( FlyingElementVO e ) => {
									Signals.Get<Zenlevel.HOG.UI.UnblockSignal>().Dispatch();
								},
							Item = testItem,
							Splash = true
						};
						Signals.Get<AnimateFlyingElementSignal>().Dispatch( flyEle );
					}

				} 
			}
		}

		#region IStoreListener implementation

		public void OnPurchaseFailed (Product i, PurchaseFailureReason p) {
			HogLog.LogWarning( string.Format("Purchase id: {0} Reason: {1}", i.definition.id, p), LogChannel.Shop );

			TrackingRelay.LogPurchasedCancelledEvent(1,i.definition.id,i.definition.type.ToString(),i.metadata.isoCurrencyCode,(double)i.metadata.localizedPrice,p.ToString());

			Signals.Get<HideLockPanelSignal>().Dispatch();
		}

		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
			this.controller = controller;
			initialized = true;
		}

		#endregion
	}

	static class LogProduct {
		public static string Log( this Product product ) {
			string s = String.Empty;
			s += ", transaction id = " + product.transactionID;
			s += ", hasReceipt= " + product.hasReceipt;
			s += ", receipt = " + product.receipt;
			s += ", availableToPurchase = " + product.availableToPurchase;
			s += ", definition id = " + product.definition.id;
			s += ", definition type = " + product.definition.type;
			s += ", definition enabled = " + product.definition.enabled;
			s += ", definition storeSpecificId = " + product.definition.storeSpecificId;
			s += ", metadata isoCurrencyCode = " + product.metadata.isoCurrencyCode;
			s += ", metadata localizedDescription = " + product.metadata.localizedDescription;
			s += ", metadata localizedPrice = " + product.metadata.localizedPrice;
			s += ", metadata localizedPriceString = " + product.metadata.localizedPriceString;
			s += ", metadata localizedTitle = " + product.metadata.localizedTitle;
			return s;
		}
	}
}
