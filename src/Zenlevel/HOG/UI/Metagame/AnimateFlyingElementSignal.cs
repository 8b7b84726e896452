/*
 * A separate signal type with a FlyingElementVO payload, so listeners can subscribe to it alone.
 * This one carries generic flying-element requests.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using Zenlevel.HOG.Messaging;

	public class AnimateFlyingElementSignal : ASignal<FlyingElementVO>
	{
	}
}
