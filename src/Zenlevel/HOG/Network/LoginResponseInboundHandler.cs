/*
 * Handles the login result. On LOGIN_OK it stores the entity id as the player's BatmanId, marks
 * the network manager as logged in, and requests the inventory timestamp and then the server time.
 * Any other state is logged and reported as a failed login.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using net.zenlevel.batman.core.network.login;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.batman.hog.com.module.time;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(LoginResponseInboundHandler), typeof(LoginResponseModule))]
	public class LoginResponseInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (LoginResponseModule)gModule;

			if (module.state == net.zenlevel.batman.core.network.login.LoginResponseModule.LoginState.LOGIN_OK) {
				HogLog.Log(string.Format("UserId {0} {1}", module.entityId, module.state), 5);
				ASingleton<ModelManager>.Instance.Player.BatmanId = module.entityId;
				ASingleton<NetworkLayerManager>.Instance.LoggedIn(true);
				// BatmanId and the logged-in flag are set before these requests are written.
				ASingleton<NetworkLayerManager>.Instance.SocketWrite(new HogInventoryTimestampModule());
				ASingleton<NetworkLayerManager>.Instance.SocketWrite(new HogServerTimeModule());
			} else {
				HogLog.Log("Login Failed " + module.state, 5);
				ASingleton<NetworkLayerManager>.Instance.LoggedIn(false);
			}                         
		}
	}
}
