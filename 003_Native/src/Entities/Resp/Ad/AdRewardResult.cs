/*
 * A single flag telling whether the reward ad completed.
 */
namespace Native.Entities.Resp.Ad
{
    public class AdRewardResult
    {
        public bool complete;
    }
}
