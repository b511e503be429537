using System;
using System.Collections.Generic;
using System.Globalization;

namespace Components.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The value under key, or defaultValue when the key is absent.
        /// </summary>
        public static TValue GetData<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }

        /// <summary>
        /// The text converted to T, e.g. "2".GetValue&lt;int&gt;() is 2.
        /// </summary>
        public static T GetValue<T>(this string text)
        {
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public static int Int(this Enum value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 1 - cosine similarity. A missing, empty or zero vector, or vectors of different lengths,
        /// never match: the distance is then positive infinity.
        /// </summary>
        public static float CosineDistance(this float[] a, float[] b)
        {
            if (a == null || b == null || a.Length == 0 || a.Length != b.Length)
            {
                return float.PositiveInfinity;
            }
            double dot = 0, normA = 0, normB = 0;
            for (int i = 0; i < a.Length; i++)
            {
                dot += (double)a[i] * b[i];
                normA += (double)a[i] * a[i];
                normB += (double)b[i] * b[i];
            }
            if (normA == 0 || normB == 0)
            {
                return float.PositiveInfinity;
            }
            return (float)(1 - dot / Math.Sqrt(normA * normB));
        }
    }
}
