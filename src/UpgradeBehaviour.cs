/// <summary>
/// The dog's level as a whole, read from the levels of its upgrades.
/// </summary>
public static class UpgradeBehaviour
{
    /// <summary>
    /// The keys of the bag, energy, food, health, light and fear upgrades.
    /// </summary>
    private static readonly int[] UPGRADE_KEYS = new int[] { 1, 2, 3, 4, 5, 6 };

    /// <summary>
    /// The mean of the saved upgrade levels, rounded down: levels 2, 1, 1, 0, 0, 0 give 0, and all
    /// at 3 give 3.
    /// </summary>
    public static int GetCurrentLevelOfDog()
    {
        int sum = 0;
        for (int i = 0; i < UPGRADE_KEYS.Length; i++)
        {
            sum += UpgradeWindowPanel.GetLevel(UPGRADE_KEYS[i]);
        }

        return sum / UPGRADE_KEYS.Length;
    }
}
