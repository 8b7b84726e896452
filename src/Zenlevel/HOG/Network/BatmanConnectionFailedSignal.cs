using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the Batman Connection has dropped.
	/// </summary>
	public class BatmanConnectionFailedSignal : ASignal {}
}
