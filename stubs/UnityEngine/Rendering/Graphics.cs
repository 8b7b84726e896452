// Stand-in for Unity's UnityEngine.Graphics and GL: Blit without a material copies the texture's pixels scaled into the target; shader passes and GL drawing do nothing, as nothing is drawn.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }

        /// <summary>Nearest-pixel scaling of source into dest when no material is given; a null dest (the screen) or a shader pass draws nothing.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (mat != null || dest == null) return;
            if (source.pixels == null) { dest.pixels = null; return; }
            var to = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    to[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
        }
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }
}
