/*
 * Holds two flags: whether the reward may be granted and whether the ad failed.
 */
namespace Native.Entities.Common
{
    public class AdReward
    {
        public bool canReward;
        public bool adError;

        public AdReward(bool canReward, bool adError)
        {
            this.canReward = canReward;
            this.adError = adError;
        }
    }
}
