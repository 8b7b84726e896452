using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the batman connection is resumed.
	/// </summary>
	public class BatmanConnectionResumedSignal : ASignal {}
}
