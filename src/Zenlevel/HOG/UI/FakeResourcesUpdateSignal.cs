/*
 * Declares a signal that carries a currency type and an integer amount.
 */
namespace Zenlevel.HOG.UI
{
	using Messaging;
	using Zenlevel.HOG.Inventory.Items;

	public class FakeResourcesUpdateSignal : ASignal<CurrencyType, int>
	{

	}
}
