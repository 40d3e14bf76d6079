using System;

/// <summary>
/// One reward of an achievement stage: an item and how many of it.
/// </summary>
[Serializable]
public class AchivementAwardEntry
{
    public AbstractItem item;
    public int count;
}
