using System;

/// <summary>
/// An achievement as the scene sets it: its GUID (the save key), its number in the game center
/// (also its text key), whether its progress shows as a checkbox, and its stages in order.
/// </summary>
[Serializable]
public class AchievementData
{
    /// <summary>
    /// One stage: the event that advances it, the progress that completes it, its rewards and its
    /// Play Games id.
    /// </summary>
    [Serializable]
    public class Condition
    {
        public AchievementConditionTypes type;
        public float maxProgress;
        public AchivementAwardEntry[] award;
        public string AndroidID;
    }

    public string Guid;
    public int numberInGameCenter;
    public bool ShowAsBool;
    public Condition[] conditions;
}
