using UnityEngine;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the affiliate login completed.
	/// </summary>
	public class PlatformLoginSuccessfulSignal : ASignal<NetworkLayerManager.LoginJsonPayload> {}
}
