/*
 * Static loading helpers for sprites and textures from Resources, cached by path, with a fixed
 * fallback sprite for missing names, insertion into dynamic atlases, and helpers that size an
 * Image's RectTransform to a sprite. The sizing helpers return the sprite but never assign it to
 * the Image.
 */
using Components.Atlas;
using Components.Extensions;
using Components.Logger;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SpriteLoad
{
    static Dictionary<string, Sprite> m_SpritesCache = new Dictionary<string, Sprite>();
    static Dictionary<string, Texture2D> m_Texture2DsCache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// 根据名称获取Sprite，找不到时返回默认图片
    /// </summary>
    /// <param name="name"></param>
    /// <param name="dir"></param>
    /// <returns></returns>
    public static Sprite GetSprite(string name, string dir = null)
    {
        if(null == dir)
        {
            dir = "Prefabs/UI";
        }
        // The cache key always uses backslashes; for example, name Icon with the default directory
        // gives Prefabs\UI\Icon. Only found sprites are cached here, so a missing name is looked
        // up in Resources again on each call.
        string url = Path.Combine(dir, name).Replace("/", "\\");
        Sprite sprite = m_SpritesCache.GetData(url);
        if (null == sprite)
        {
            sprite = GetSpriteFromSpriteRenderer(url);

            if (null != sprite)
            {
                m_SpritesCache.Add(url, sprite);
            }
            else
            {
                string url_ex = "Prefabs/UI/1002_OrderBoxOpen0";
                // The fallback is cached under the full path it is looked up by, so it is loaded
                // (and the miss warned of) once.
                sprite = m_SpritesCache.GetData(url_ex);
                if (null == sprite)
                {
                    Log.W(name + " is missing");
                    sprite = GetSpriteFromSpriteRenderer(url_ex);
                    m_SpritesCache[url_ex] = sprite;
                }
            }
        }

        return sprite;
    }

    public static Texture2D GetTexture2D(string name, string dir="")
    {
        // dir defaults to empty, so Path.Combine returns name unchanged.
        string url = Path.Combine(dir, name);
        if (false == m_Texture2DsCache.ContainsKey(url))
        {
            // Whatever Resources.Load returns is cached, null included, so a missing texture is
            // searched for only once.
            m_Texture2DsCache.Add(url, Resources.Load<Texture2D>(url));
        }
        return m_Texture2DsCache[url];
    }

    public static Sprite GetSpriteFromSpriteRenderer(string url)
    {
        // Loads a SpriteRenderer from Resources and returns its sprite, or null when no such
        // resource exists.
        SpriteRenderer sprite_sp = Resources.Load<SpriteRenderer>(url);
        if (sprite_sp != null)
        {
            return sprite_sp.sprite;
        }

        return null;
    }

    /// <summary>
    /// 根据url获取Sprite，自动生成动态图集
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static Sprite GetSpriteFromAtlas(string url, string classid = "ui")
    {
        // The atlas key is the bare file name, so UI/Items/Sword.png gives Sword, and equal names
        // in different folders share one entry.
        string spriteKey = Path.GetFileNameWithoutExtension(url);
        Sprite sprite = MultiAtlas.Instance.GetTextureInfo(spriteKey, classid).GetSprite();
        if (null == sprite)
        {
            sprite = Resources.Load<Sprite>(url);
            if (sprite == null)
            {
                sprite = GetSprite("1002_OrderBoxOpen0");
            }

            sprite.name = spriteKey;
            sprite.texture.name = spriteKey;
            // When insertion yields an atlas, it is applied and the atlas-backed sprite is
            // returned; otherwise the loaded sprite itself is returned.
            DynamicAtlas spriteAtlas = MultiAtlas.Instance.InsertTexture(sprite, classid);
            if (spriteAtlas != null)
            {
                spriteAtlas.Apply();
                sprite = spriteAtlas.Get(spriteKey).GetSprite();
            }
        }

        return sprite;
    }

    public static Sprite GetSprite(ItemLists itemLists, Image image)
    {
        // The string form of itemLists is the sprite name, looked up in the default directory.
        Sprite sprite = GetSprite((string)itemLists);
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        if(null == rectTransform)
        {
            // Without a RectTransform nothing is resized and null is returned, even when a sprite
            // was found.
            return null;
        }

        rectTransform.localScale = Vector3.one;
        
        Vector2 vector2 = Vector2.one * rectTransform.rect.size.ResizeScale(sprite.rect.size);
        rectTransform.localScale = new Vector3(vector2.x, vector2.y, 1);
        return sprite;
    }

    public static Sprite ColletionGetSprite(ItemLists itemLists, Image image)
    {
        Sprite sprite = GetSprite((string)itemLists);
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        if (null == rectTransform)
        {
            return null;
        }

        // The longest side becomes 90 with the aspect kept; for example, a 200×100 sprite gives a
        // 90×45 size.
        float gap = Mathf.Max(sprite.rect.width, sprite.rect.height);
        float hrwidth = sprite.rect.width;
        float hrheight = sprite.rect.height;

        rectTransform.sizeDelta = new Vector2(hrwidth / gap * 90, hrheight / gap * 90);
        rectTransform.localScale = new Vector3(1, 1, 1);
        return sprite;
    }

    public static Sprite PlayerLevelPageGetSprite(ItemLists itemLists, Image image,Vector3 blockSize)
    {
        Sprite sprite = GetSprite((string)itemLists);
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        if (null == rectTransform)
        {
            return null;
        }

        float gap = Mathf.Max(sprite.rect.width, sprite.rect.height);
        float hrwidth = sprite.rect.width;
        float hrheight = sprite.rect.height;

        // The longest side maps onto blockSize per axis. For example, 200×100 into block (100,80)
        // gives (100,40), and since x reaches 100 while y is under 80, the height becomes 120.
        rectTransform.sizeDelta = new Vector2(hrwidth / gap * blockSize.x, hrheight / gap * blockSize.y);

        if(rectTransform.sizeDelta.x >= blockSize.x && rectTransform.sizeDelta.y < blockSize.y)
        {
            rectTransform.sizeDelta = rectTransform.sizeDelta + new Vector2(0.0f,blockSize.y);
        }
        return sprite;
    }

    public static Sprite GetSprite(string name, Image image, string dir = null)
    {
        Sprite sprite = GetSprite(name,dir);
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        if (null == rectTransform)
        {
            return null;
        }

        // Unlike the ItemLists overload, localScale is not reset first.
        Vector2 vector2 = Vector2.one * rectTransform.rect.size.ResizeScale(sprite.rect.size);
        rectTransform.localScale = new Vector3(vector2.x, vector2.y, 1);
        return sprite;
    }
}
