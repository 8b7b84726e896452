using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the authentication provider login failed.
	/// </summary>
	public class LoginFailedSignal : ASignal<AuthenticationProvider> {}
}
