// Stand-in for VoxelBusters NativePlugins' NPSettings (the plugin's project settings are not here): the
// billing product list, which the start sets to the shop's real-money products.
namespace VoxelBusters.NativePlugins
{
    public static class NPSettings
    {
        static readonly BillingSettings billing = new BillingSettings();

        public static BillingSettings Billing { get { return billing; } }
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }
}
