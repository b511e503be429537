// Stand-in for UnityEngine's Texture, RenderTexture and their formats (Unity engine, not available here):
// textures keep their size; a RenderTexture holds no pixels since nothing renders into it.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        RFloat = 14,
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public bool enableRandomWrite { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>There is no GPU surface to create or free.</summary>
        public bool Create() => true;

        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture(width, height, depthBuffer, format);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
