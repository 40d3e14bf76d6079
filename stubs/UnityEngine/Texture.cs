// Stand-in for the Unity engine's Texture, Texture2D, RenderTexture and TextureFormat (the engine is
// not here): sizes and the pixels set on a Texture2D are held; nothing is uploaded or drawn.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height) pixels[y * width + x] = color;
        }

        /// <summary>Uploads the pixels to the graphics card; there is none, they stay here.</summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>Gives a temporary texture back; the stand-in keeps no pool, so nothing is held.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
