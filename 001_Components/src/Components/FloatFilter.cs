using JetBrains.Annotations;
using Unity.Mathematics;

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

    [PublicAPI] internal readonly struct FloatFilter
    {
        /// <summary>
        /// State: the last filtered value and the filtered rate of change.
        /// </summary>
        private readonly (float x, float dx) _prev;

        public float Beta { get; }
        public float MinCutoff { get; }
        public float Value => _prev.x;

        public FloatFilter(float beta, float minCutoff, float x = 0)
        {
            Beta = beta;
            MinCutoff = minCutoff;
            _prev = (x, 0);
        }
        
        /// <summary>
        /// Keeps Beta and MinCutoff but restarts at x with a zero rate.
        /// </summary>
        public FloatFilter(FloatFilter filter, float x)
        {
            Beta = filter.Beta;
            MinCutoff = filter.MinCutoff;
            _prev = (x, 0);
        }

        /// <summary>
        /// t_e is the elapsed time. The struct is immutable, so the caller must keep the returned
        /// filter.
        /// </summary>
        public FloatFilter Next(float x, float t_e)
        {
            // A zero or tiny step would divide by near zero, so the state is left unchanged.
            if (t_e < 1e-6)
                return this;
            var dx = (x - _prev.x) / t_e;
            // The rate itself is smoothed with a fixed 1 Hz cutoff.
            dx = math.lerp(_prev.dx, dx, Alpha(t_e, 1f));
            var cutoff = MinCutoff + Beta * math.length(dx);
            var x2 = math.lerp(_prev.x, x, Alpha(t_e, cutoff));
            return new FloatFilter(Beta, MinCutoff, x2, dx);
        }
        
        private FloatFilter(float beta, float min_cutoff, float x, float dx)
        {
            _prev = (x, dx);
            Beta = beta;
            MinCutoff = min_cutoff;
        }

        /// <summary>
        /// Example: cutoff 1, t_e = 1/60 gives r ≈ 0.105 and alpha ≈ 0.095, so about 9.5% of the
        /// new sample is taken.
        /// </summary>
        private static float Alpha(float t_e, float cutoff)
        {
            var r = 2 * math.PI * cutoff * t_e;
            return r / (r + 1);
        }
    }
}
