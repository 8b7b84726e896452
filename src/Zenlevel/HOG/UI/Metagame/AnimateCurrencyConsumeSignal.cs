/*
 * A separate signal type with a FlyingElementVO payload, so listeners can subscribe to it alone.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using Messaging;

	public class AnimateCurrencyConsumeSignal : ASignal<FlyingElementVO>
	{
	}
}
