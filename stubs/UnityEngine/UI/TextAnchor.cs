// Stand-in for Unity's UnityEngine.TextAnchor: where text (or a layout's children) sits within its rect.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
