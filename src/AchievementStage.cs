using SmartLocalization;
using UnityEngine;

/// <summary>
/// The current stage of one achievement: counts the progress events of its condition, and raises
/// the change and complete events when the count moves and reaches the stage's max.
/// </summary>
public class AchievementStage : ExEvent.EventBehaviour
{
    public AchievementData achievementData;
    public int indexInAchievement;
    public float progress;
    public AchievementStageStatus status;

    public float maxProgress { get { return achievementData.conditions[indexInAchievement].maxProgress; } }

    public AchivementAwardEntry[] award { get { return achievementData.conditions[indexInAchievement].award; } }

    public void Init(AchievementData data, int index)
    {
        Init(data, index, 0, AchievementStageStatus.IN_PROGRESS);
    }

    public void Init(AchievementData data, int index, float progress, AchievementStageStatus status)
    {
        achievementData = data;
        indexInAchievement = index;
        this.progress = progress;
        this.status = status;
    }

    /// <summary>
    /// The task text of the achievement, with the stage's max progress in place of {0}.
    /// </summary>
    public string GetTaskText()
    {
        string text = LanguageManager.Instance.GetTextValue(string.Format("Achievement.Task.{0}", achievementData.numberInGameCenter));
        return string.Format(text, (int)maxProgress);
    }

    [ExEvent.ExEventHandler(typeof(AchievementEvents.OnProgressAdd))]
    public void OnProgressAdd(AchievementEvents.OnProgressAdd e)
    {
        if (status != AchievementStageStatus.IN_PROGRESS || e.type != achievementData.conditions[indexInAchievement].type)
            return;

        progress = Mathf.Min(progress + e.value, maxProgress);
        AchievementEvents.OnChangeAchievementStageData.Call(this);
        if (progress >= maxProgress)
        {
            status = AchievementStageStatus.COMPLETED;
            AchievementEvents.OnCompleteAchievementStage.Call(this);
        }
    }
}
