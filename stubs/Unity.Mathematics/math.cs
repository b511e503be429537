// Stand-in for Unity.Mathematics' math (Unity package, not available here): the functions the project calls.
namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = 3.14159265358979323846f;

        // Unclamped: start + (end - start) * t.
        public static float lerp(float start, float end, float t) => start + (end - start) * t;

        public static float4 lerp(float4 start, float4 end, float t)
        {
            return new float4(lerp(start.x, end.x, t), lerp(start.y, end.y, t), lerp(start.z, end.z, t), lerp(start.w, end.w, t));
        }

        public static float length(float x) => System.MathF.Abs(x);

        public static float length(float4 v) => System.MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z + v.w * v.w);
    }
}
