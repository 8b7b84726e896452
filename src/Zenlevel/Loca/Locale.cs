/*
 * Languages the game can be set to; currently only one.
 */
namespace Zenlevel.Loca
{
    public static class Locale
    {
        public enum Language
        {
            English_American
        }
    }
}
