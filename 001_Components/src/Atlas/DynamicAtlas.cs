using System.Collections.Generic;
using UnityEngine;

namespace Components.Atlas
{
    /// <summary>
    /// One page texture. Sprites are packed in shelves: left to right along a row as tall as its
    /// tallest sprite, a new row above when the row is full.
    /// </summary>
    public class DynamicAtlas
    {
        private readonly int m_width;
        private readonly int m_height;
        private readonly Color32[] m_pixels;
        private readonly Dictionary<string, TextureInfo> m_infos = new Dictionary<string, TextureInfo>();
        private int m_shelfX;
        private int m_shelfY;
        private int m_shelfHeight;

        public Texture2D Texture { get; }

        public DynamicAtlas(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color32[width * height];
            Texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        }

        /// <summary>
        /// The packed sprite under key, or null.
        /// </summary>
        public TextureInfo Get(string key)
        {
            return m_infos.TryGetValue(key, out TextureInfo info) ? info : null;
        }

        /// <summary>
        /// Copies the sprite's pixels onto the page under its name; false when the page has no room.
        /// </summary>
        public bool TryInsert(Sprite sprite)
        {
            Rect source = sprite.rect;
            int width = Mathf.RoundToInt(source.width);
            int height = Mathf.RoundToInt(source.height);

            int x = m_shelfX;
            int y = m_shelfY;
            if (x + width > m_width)
            {
                x = 0;
                y = m_shelfY + m_shelfHeight;
            }
            if (x + width > m_width || y + height > m_height)
            {
                return false;
            }
            if (y != m_shelfY)
            {
                m_shelfY = y;
                m_shelfHeight = 0;
            }
            m_shelfX = x + width;
            m_shelfHeight = Mathf.Max(m_shelfHeight, height);

            Texture2D texture = sprite.texture;
            Color32[] sourcePixels = texture.GetPixels32();
            int sourceX = Mathf.RoundToInt(source.x);
            int sourceY = Mathf.RoundToInt(source.y);
            for (int row = 0; row < height; row++)
            {
                System.Array.Copy(sourcePixels, (sourceY + row) * texture.width + sourceX, m_pixels, (y + row) * m_width + x, width);
            }
            m_infos[sprite.name] = new TextureInfo(sprite.name, this, new Rect(x, y, width, height));
            return true;
        }

        /// <summary>
        /// Uploads the packed pixels to the page texture.
        /// </summary>
        public void Apply()
        {
            Texture.SetPixels32(m_pixels);
            Texture.Apply();
        }
    }
}
