// Stand-in for Unity's UnityEngine.TextAsset: a text file as an asset; bundles fill its "content" field.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string content;

        public string text { get { return content; } }
    }
}
