using System.IO;
using UnityEngine;

namespace UgcCore.Utils
{
    /// <summary>
    /// Builds UI sprites from encoded image bytes (PNG or JPG). The given size only starts the
    /// texture; LoadImage replaces it with the image's own size, and the sprite covers the whole
    /// image with a centred pivot.
    /// </summary>
    public static class ImageUtil
    {
        public static Sprite CreateSprite(byte[] bytes, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.LoadImage(bytes);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public static Sprite CreateSprite(byte[] bytes, Rect rect)
        {
            return CreateSprite(bytes, (int)rect.width, (int)rect.height);
        }

        /// <summary>
        /// Reads the image file at path.
        /// </summary>
        public static Sprite CreateSprite(string path, Rect rect)
        {
            return CreateSprite(File.ReadAllBytes(path), rect);
        }
    }
}
