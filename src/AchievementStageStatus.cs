/// <summary>
/// An achievement stage's status, saved as an int in DBAchievementData.
/// </summary>
public enum AchievementStageStatus
{
    IN_PROGRESS = 0,
    COMPLETED = 1,
    AWARDED = 2
}
