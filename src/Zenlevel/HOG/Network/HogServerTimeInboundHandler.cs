/*
 * Dispatches SeverTimerUpdateSignal with the server time from the response, so its listeners and
 * the hash-based Signals receivers are notified.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Timer;
using net.zenlevel.batman.hog.com.module.time;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(HogServerTimeInboundHandler), typeof(HogServerTimeModuleResponse))]
	public class HogServerTimeInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (HogServerTimeModuleResponse)gModule;

			Signals.Get<SeverTimerUpdateSignal>().Dispatch(module.time);
		}
		
	}
}
