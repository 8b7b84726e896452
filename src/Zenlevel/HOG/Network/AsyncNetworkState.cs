/*
 * Connection states, with Disconnected as zero and so the default.
 */
namespace Zenlevel.HOG.Network
{
    public enum AsyncNetworkState
    {
        Disconnected = 0,
        Connecting,
        Connected,
        ConnectionError
    }
}
