using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Network
{
	/// <summary>
	/// When the authentication provider login got canceled. 
	/// </summary>
	public class LoginCancelledSignal : ASignal<AuthenticationProvider> {}
}
