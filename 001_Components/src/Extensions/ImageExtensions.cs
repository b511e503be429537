/*
 * Lets a caller set a UI Image's sprite through a method call instead of the property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Components.Extensions
{
    public static class ImageExtensions
    {
        public static void SetSprite(this Image image, Sprite sprite)
        {
            image.sprite = sprite;
        }
    }
}
