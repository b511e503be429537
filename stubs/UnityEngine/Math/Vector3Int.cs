// Stand-in for UnityEngine's Vector3Int (Unity engine, not available here): a 3D vector of ints.
namespace UnityEngine
{
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;
    }
}
