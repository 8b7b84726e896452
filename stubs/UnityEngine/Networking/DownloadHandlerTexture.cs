// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerTexture and UnityWebRequest.GetTexture: the downloaded image as a Texture2D.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            // Decodes the data of any handler into a new texture on each call, whereas Unity
            // throws unless the handler is a DownloadHandlerTexture.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(www.downloadHandler.data);
            return texture;
        }
    }

    public partial class UnityWebRequest
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
    }
}
