using System;
using System.IO;
using UnityEngine;

namespace Components.Utils
{
    /// <summary>
    /// Files under Application.persistentDataPath.
    /// </summary>
    public static class NativePersistent
    {
        /// <summary>
        /// persistentDataPath/folders.../file; the folders are created.
        /// </summary>
        public static string PathForFile(string file, params string[] folders)
        {
            string directory = Application.persistentDataPath;
            foreach (string folder in folders)
            {
                directory = Path.Combine(directory, folder);
            }
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, file);
        }

        public static void WriteTextToFile(string text, string path)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Reads the file's JSON as T; content that cannot be read as T is a FormatException.
        /// </summary>
        public static T DeSerialise<T>(string path)
        {
            string text = File.ReadAllText(path);
            T result;
            try
            {
                result = UltimateJson.JsonObject.Deserialise<T>(text);
            }
            catch (Exception ex) when (!(ex is FormatException))
            {
                throw new FormatException("Unreadable content in " + path, ex);
            }
            // An empty file reads as null.
            if (result == null)
            {
                throw new FormatException("No " + typeof(T).Name + " in " + path);
            }
            return result;
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// A sprite of the whole image file, or null when the file is missing or not an image.
        /// </summary>
        public static Sprite GetSprite(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(file)))
            {
                return null;
            }
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
