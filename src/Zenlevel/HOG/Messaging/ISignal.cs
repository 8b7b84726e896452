/*
 * A signal exposes a read-only string hash.
 */
namespace Zenlevel.HOG.Messaging
{
    public interface ISignal
    {
        string hash { get; }       
    }
}
