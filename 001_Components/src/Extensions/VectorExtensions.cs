using UnityEngine;

namespace Components.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Normal of triangle abc: (b - a) x (c - a), not normalised.
        /// </summary>
        public static Vector3 Vector3Cross(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Cross(b - a, c - a);
        }

        /// <summary>
        /// Foot of the perpendicular from point to the line through a and b (a when a equals b).
        /// </summary>
        public static Vector2 Point2line(this Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 direction = b - a;
            float lengthSquared = Vector2.Dot(direction, direction);
            if (lengthSquared == 0)
            {
                return a;
            }
            return a + direction * (Vector2.Dot(point - a, direction) / lengthSquared);
        }

        /// <summary>
        /// The largest uniform scale of this size that still fits inside size, e.g. (100, 50) into
        /// (200, 200) gives 2.
        /// </summary>
        public static float ResizeScale(this Vector2 self, Vector2 size)
        {
            return Mathf.Min(size.x / self.x, size.y / self.y);
        }
    }
}
