using JetBrains.Annotations;
using Unity.Mathematics;
using UnityEngine;

namespace Components
{
    /// One Euro Filter
    ///     f_cutoff = f_min_cutoff + f_beta * |dx/dt| filtered
     // 1. HIGH SPEED COEFFICIENT & LOW LATENCY =
     //    Good filtering, allows for precise movements (e.g. when drawing), but has a high latency for slow movements (the slower I move, the more lag I have)
     // 2. HIGH SPEED COEFFICIENT & HIGH LATENCY =
      //   Not  really usefull in practice.
    // 3. LOW SPEED COEFFICIENT & LOW LATENCY = 
      //   No latency nor filtering : we are back to a raw input.
    //4. LOW SPEED COEFFICIENT & HIGH LATENCY =
      //   More filtering but more latency (the faster I move, the more low-pass filET so the more lag I have)

    /// Great filter with a lot of configuration provided

    [PublicAPI] internal readonly struct Float4Filter
    {
        /// <summary>
        /// State: the last filtered value and the filtered rate of change, per component.
        /// </summary>
        private readonly (float4 x, float4 dx) _prev;

        public float Beta { get; }
        public float MinCutoff { get; }
        public float4 Value => _prev.x;

        public Float4Filter(float beta, float minCutoff)
        {
            Beta = beta;
            MinCutoff = minCutoff;
            _prev = (0, 0);
        }
        
        public Float4Filter(float beta, float minCutoff, float4 x)
        {
            Beta = beta;
            MinCutoff = minCutoff;
            _prev = (x, 0);
        }

        /// <summary>
        /// Keeps Beta and MinCutoff but restarts at x with a zero rate.
        /// </summary>
        public Float4Filter(Float4Filter filter, float4 x)
        {
            Beta = filter.Beta;
            MinCutoff = filter.MinCutoff;
            _prev = (x, 0);
        }

        /// <summary>
        /// Returns a new filter; the caller must store it. t_e is the elapsed time.
        /// </summary>
        public Float4Filter Next(float4 x, float t_e)
        {
            // A zero or tiny step would divide by near zero, so the state is left unchanged.
            if (t_e < 1e-6)
                return this;
            var dx = (x - _prev.x) / t_e;
            dx = math.lerp(_prev.dx, dx, Alpha(t_e, 1f));
            // math.length spans all four components, so fast motion in one component raises the
            // cutoff, and lowers lag, for all of them.
            var cutoff = MinCutoff + Beta * math.length(dx);
            var x2 = math.lerp(_prev.x, x, Alpha(t_e, cutoff));
            return new Float4Filter(Beta, MinCutoff, x2, dx);
        }
        
        private Float4Filter(float beta, float min_cutoff, float4 x, float4 dx)
        {
            _prev = (x, dx);
            Beta = beta;
            MinCutoff = min_cutoff;
        }

        /// <summary>
        /// Example: cutoff 1, t_e = 1/60 gives alpha ≈ 0.095. A larger cutoff moves alpha toward 1,
        /// which means less smoothing.
        /// </summary>
        private static float Alpha(float t_e, float cutoff)
        {
            var r = 2 * math.PI * cutoff * t_e;
            return r / (r + 1);
        }
    }
}
