// Stand-in for the Unity engine's Graphics (the engine is not here): the copies between render
// textures draw nothing, since no pixels are rendered.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
        {
        }
    }
}
