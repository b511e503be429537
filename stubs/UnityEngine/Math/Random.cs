// Stand-in for UnityEngine's Random (Unity engine, not available here): a shared pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // Integer range: min inclusive, max exclusive; min when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        }
    }
}
