/*
 * Tag closing kinds: undefined, empty, start and end.
 */
namespace Zenlevel.HOG.Markup
{
    public enum Closing
    {
        Undefined,
        Empty,
        Start,
        End
    }
}
