/*
 * Screen regions: center and four corners, with None as zero.
 */
namespace Zenlevel.HOG.UI.Tutorial
{
    public enum ScreenQuadrant
    {
        None = 0,
        Center,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }
}
