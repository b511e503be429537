/*
 * Pairs a price threshold with an isSubmit flag, both set by the constructor.
 */
namespace Native.Core.Trace
{
    public class InlandAdGear
    {
        public float threshold;
        public bool isSubmit;

        public InlandAdGear(float threshold, bool isSubmit)
        {
            this.threshold = threshold;
            this.isSubmit = isSubmit;
        }
    }
}
