using System.Collections.Generic;
using UnityEngine;

namespace Components.Atlas
{
    /// <summary>
    /// Atlas pages grouped by class id; a class gets a new page when its pages are full.
    /// </summary>
    public class MultiAtlas
    {
        private const int PageSize = 1024;

        public static MultiAtlas Instance { get; } = new MultiAtlas();

        private readonly Dictionary<string, List<DynamicAtlas>> m_pages = new Dictionary<string, List<DynamicAtlas>>();

        /// <summary>
        /// Where key is packed in the class's pages; an unpacked one (GetSprite null) when it is not.
        /// </summary>
        public TextureInfo GetTextureInfo(string key, string classId)
        {
            if (m_pages.TryGetValue(classId, out List<DynamicAtlas> pages))
            {
                foreach (DynamicAtlas page in pages)
                {
                    TextureInfo info = page.Get(key);
                    if (info != null)
                    {
                        return info;
                    }
                }
            }
            return new TextureInfo(key, null, default);
        }

        /// <summary>
        /// Packs the sprite's pixels under its name into a page of the class and returns that page.
        /// </summary>
        public DynamicAtlas InsertTexture(Sprite sprite, string classId)
        {
            if (!m_pages.TryGetValue(classId, out List<DynamicAtlas> pages))
            {
                pages = new List<DynamicAtlas>();
                m_pages[classId] = pages;
            }
            foreach (DynamicAtlas page in pages)
            {
                if (page.TryInsert(sprite))
                {
                    return page;
                }
            }
            // A sprite larger than a page gets a page of its own size.
            DynamicAtlas newPage = new DynamicAtlas(Mathf.Max(PageSize, Mathf.RoundToInt(sprite.rect.width)), Mathf.Max(PageSize, Mathf.RoundToInt(sprite.rect.height)));
            newPage.TryInsert(sprite);
            pages.Add(newPage);
            return newPage;
        }
    }
}
