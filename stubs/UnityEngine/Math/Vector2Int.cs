// Stand-in for UnityEngine's Vector2Int (Unity engine, not available here): a 2D vector of ints.
namespace UnityEngine
{
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
