// Stand-in for VoxelBusters NativePlugins' Utility and RateMyApp (the device's store review prompt is not
// here): a review request shows nothing.
namespace VoxelBusters.NativePlugins
{
    public class Utility
    {
        readonly RateMyApp rateMyApp = new RateMyApp();

        public RateMyApp RateMyApp { get { return rateMyApp; } }
    }

    public class RateMyApp
    {
        public void AskForReviewNow()
        {
        }
    }
}
