using UnityEngine;
using System;

/// <summary>
/// One upgradeable maximum of the upgrade window (bag 1, energy 2, food 3, health 4, light 5,
/// fear 6). Its level is kept in PlayerPrefs under its key, and MaxValues holds the maximum of
/// each level.
/// </summary>
public class UpgradeWindowPanel : MonoBehaviour
{
    public event Action OnUpgrade;

    /// <summary>
    /// The maximum at each level, from level 0; the last entry is the top level.
    /// </summary>
    public float[] MaxValues;

    private const string PREFS_KEY = "Upgrade";

    private int key;

    private int level;

    public void Load(int key)
    {
        this.key = key;
        this.level = GetLevel(key);
    }

    public void Save()
    {
        PlayerPrefs.SetInt(PREFS_KEY + key, level);
        PlayerPrefs.Save();
    }

    public float GetMaxValue()
    {
        return MaxValues[level];
    }

    /// <summary>
    /// The upgrade button: raises the level by one unless it is the top one, writes it at once and
    /// lets the owner of the maximum follow it.
    /// </summary>
    public void Upgrade()
    {
        if (level >= MaxValues.Length - 1)
        {
            return;
        }

        level++;
        Save();

        if (OnUpgrade != null)
        {
            OnUpgrade();
        }
    }

    /// <summary>
    /// The saved level of a key; 0 before the first upgrade.
    /// </summary>
    public static int GetLevel(int key)
    {
        return PlayerPrefs.GetInt(PREFS_KEY + key, 0);
    }
}
