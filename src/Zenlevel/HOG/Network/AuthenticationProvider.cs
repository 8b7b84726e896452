/*
 * Login provider kinds: none, unknown, guest or Facebook.
 */
namespace Zenlevel.HOG.Network
{
    public enum AuthenticationProvider
    {
        None = 0,
        Unknown,
        Guest,
        Facebook
    }
}
