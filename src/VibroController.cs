using UnityEngine;

/// <summary>
/// Vibrates the device (on a hit, a scare or an enemy turning on the dog).
/// </summary>
public static class VibroController
{
    public static void Vibro()
    {
        Handheld.Vibrate();
    }
}
