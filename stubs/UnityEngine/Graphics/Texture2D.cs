// Stand-in for UnityEngine's Texture2D and ImageConversion (Unity engine, not available here): pixels kept
// as Color32 rows bottom-up, as Unity keeps them; LoadImage decodes PNG/JPEG through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color32[w * h];
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must match the texture's pixel count");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>Uploads to the GPU in Unity; the pixels kept here are already the texture's.</summary>
        public void Apply()
        {
        }

        /// <summary>Decodes a PNG or JPEG into this texture, resizing it; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++, src += 4)
                {
                    m_Pixels[y * width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }
    }
}
