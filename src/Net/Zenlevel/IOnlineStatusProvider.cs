/*
 * Declares a read-only online flag for status providers to expose.
 */
using UnityEngine;

namespace Net.Zenlevel
{
    public interface IOnlineStatusProvider
    {
        bool IsOnline { get; }
    }
}
