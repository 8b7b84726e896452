// Stand-in for Unity's UnityEngine.Canvas screen size: a root screen-space canvas spans Screen.width x Screen.height pixels.
namespace UnityEngine
{
    public sealed partial class Canvas
    {
        partial void ScreenSize(ref Vector2 size) { size = new Vector2(Screen.width, Screen.height); }
    }
}
