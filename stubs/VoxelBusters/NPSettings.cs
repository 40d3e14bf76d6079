// Stand-in for VoxelBusters NativePlugins' NPSettings (the plugin's project settings are not here): the
// billing product list, which the start sets; EngineHost.Reset empties it.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public static class NPSettings
    {
        static readonly BillingSettings billing = new BillingSettings();

        static NPSettings()
        {
            EngineHost.Resetting += () => billing.Products = new BillingProduct[0];
        }

        public static BillingSettings Billing { get { return billing; } }
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }
}
