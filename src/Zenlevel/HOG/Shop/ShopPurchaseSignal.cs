using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Shop {
	/// <summary>
	/// Calls a listener on when attempting a purchase succeds
	/// Failures don't need to be handled
	/// </summary>
	public class ShopPurchaseSignal : ASignal<ShopItemPack> { }
}
