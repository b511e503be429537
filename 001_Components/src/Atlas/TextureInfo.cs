using UnityEngine;

namespace Components.Atlas
{
    /// <summary>
    /// Where a sprite sits on an atlas page; GetSprite is null while it is not packed.
    /// </summary>
    public class TextureInfo
    {
        private readonly string m_key;
        private readonly DynamicAtlas m_atlas;
        private readonly Rect m_rect;
        private Sprite m_sprite;

        public TextureInfo(string key, DynamicAtlas atlas, Rect rect)
        {
            m_key = key;
            m_atlas = atlas;
            m_rect = rect;
        }

        public Sprite GetSprite()
        {
            if (m_atlas == null)
            {
                return null;
            }
            if (m_sprite == null)
            {
                m_sprite = Sprite.Create(m_atlas.Texture, m_rect, new Vector2(0.5f, 0.5f));
                m_sprite.name = m_key;
            }
            return m_sprite;
        }
    }
}
