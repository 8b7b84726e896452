// Stand-in for Unity's UnityEngine.Font: a font asset, known by name; no glyphs are made.
namespace UnityEngine
{
    public class Font : Object { }
}
