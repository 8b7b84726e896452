using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the batman login is complete.
	/// </summary>
	public class LoginSuccessfulSignal : ASignal<AuthenticationProvider> {}
}
