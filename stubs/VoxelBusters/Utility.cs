// Stand-in for VoxelBusters NativePlugins' Utility and RateMyApp (the device's store review prompt is not
// here): a review request is counted.
namespace VoxelBusters.NativePlugins
{
    public class Utility
    {
        readonly RateMyApp rateMyApp = new RateMyApp();

        public RateMyApp RateMyApp { get { return rateMyApp; } }
    }

    public class RateMyApp
    {
        /// <summary>How many times the review prompt was asked for.</summary>
        public int ReviewRequests { get; private set; }

        public void AskForReviewNow()
        {
            ReviewRequests++;
        }
    }
}
