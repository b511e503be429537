// Stand-in for UnityEngine.Graphics (Unity engine, not available here): Blit draws on the GPU in Unity;
// with no renderer here it leaves the target as it is.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
        }
    }
}
