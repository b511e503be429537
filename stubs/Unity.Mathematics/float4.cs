// Stand-in for Unity.Mathematics' float4 (Unity package, not available here): four floats with component-wise operators.
namespace Unity.Mathematics
{
    public struct float4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        // A scalar fills all four components.
        public static implicit operator float4(float v) => new float4(v, v, v, v);

        public static float4 operator -(float4 a, float4 b) => new float4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static float4 operator /(float4 a, float b) => new float4(a.x / b, a.y / b, a.z / b, a.w / b);
    }
}
