/*
 * A separate signal type with a FlyingElementVO payload, so listeners can subscribe to it alone.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using Zenlevel.HOG.Messaging;

	public class AnimateCurrencyAddSignal : ASignal<FlyingElementVO>
	{
	}
}
