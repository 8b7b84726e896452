/*
 * Passes the payload and valid flag of a payment verification response to
 * HogIAPManager.ConfirmPendingPurchase, which settles the pending purchase.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Shop;
using Zenlevel.Logging;
using net.zenlevel.batman.core.network.payment;
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network {
	[HogDispatcherClass(typeof(HogPaymentVerificationInboundHandler), typeof(PaymentVerificationResponseModule))]
	public class HogPaymentVerificationInboundHandler : IModuleHandler {
		public void Handle(IModule gModule) {
			var module = (PaymentVerificationResponseModule)gModule;

			ASingleton<HogIAPManager>.Instance.ConfirmPendingPurchase(module.payload,module.valid);
		}
		
	}
}
