/*
 * Sides where a tooltip may sit, with None as zero.
 */
namespace Zenlevel.HOG.UI
{
    public enum TooltipPosition
    {
        None = 0,
        Left,
        Right,
        Top,
        Bottom
    }
}
