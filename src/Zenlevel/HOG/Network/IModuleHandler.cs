/*
 * Handlers take one IModule at a time through Handle.
 */
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network
{
    public interface IModuleHandler
    {
        void Handle(IModule module);
    }
}
