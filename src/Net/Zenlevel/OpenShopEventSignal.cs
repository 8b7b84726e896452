/*
 * A signal carrying a string and a shop category.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Shop;

namespace Net.Zenlevel {
    public class OpenShopEventSignal : ASignal<string, ShopCategory> { }
}
