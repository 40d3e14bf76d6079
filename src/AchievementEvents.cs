/// <summary>
/// The achievement events: progress of a condition, a stage's change, completion, award and the
/// start of the next stage, raised through the ExEvent dispatcher.
/// </summary>
public class AchievementEvents
{
    /// <summary>
    /// Adds value to the progress of every stage whose condition is type.
    /// </summary>
    public sealed class OnProgressAdd : ExEvent.BaseEvent
    {
        public OnProgressAdd(AchievementConditionTypes type, float value)
        {
            this.type = type;
            this.value = value;
        }

        public AchievementConditionTypes type { get; private set; }
        public float value { get; private set; }

        public static void Call(AchievementConditionTypes type, float value)
        {
            Call(new OnProgressAdd(type, value));
        }
    }

    /// <summary>
    /// The stage's progress or status changed, so it is saved next time.
    /// </summary>
    public sealed class OnChangeAchievementStageData : ExEvent.BaseEvent
    {
        public OnChangeAchievementStageData(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage { get; private set; }

        public static void Call(AchievementStage stage)
        {
            Call(new OnChangeAchievementStageData(stage));
        }
    }

    /// <summary>
    /// The stage reached its max progress.
    /// </summary>
    public sealed class OnCompleteAchievementStage : ExEvent.BaseEvent
    {
        public OnCompleteAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage { get; private set; }

        public static void Call(AchievementStage stage)
        {
            Call(new OnCompleteAchievementStage(stage));
        }
    }

    /// <summary>
    /// The player pressed the award button of the stage's panel.
    /// </summary>
    public sealed class OnClickGetAwardForAchievementStage : ExEvent.BaseEvent
    {
        public OnClickGetAwardForAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage { get; private set; }

        public static void Call(AchievementStage stage)
        {
            Call(new OnClickGetAwardForAchievementStage(stage));
        }
    }

    /// <summary>
    /// The player took the stage's award in the award window.
    /// </summary>
    public sealed class OnGetAwardAchievementStage : ExEvent.BaseEvent
    {
        public OnGetAwardAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage { get; private set; }

        public static void Call(AchievementStage stage)
        {
            Call(new OnGetAwardAchievementStage(stage));
        }
    }

    /// <summary>
    /// The next stage of an achievement replaced the awarded one.
    /// </summary>
    public sealed class OnStartNewStage : ExEvent.BaseEvent
    {
        public OnStartNewStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage { get; private set; }

        public static void Call(AchievementStage stage)
        {
            Call(new OnStartNewStage(stage));
        }
    }

    /// <summary>
    /// The award window closed after showing an award of the achievement.
    /// </summary>
    public sealed class OnCloseAwardWindow : ExEvent.BaseEvent
    {
        public OnCloseAwardWindow(AchievementData achievement)
        {
            this.achievement = achievement;
        }

        public AchievementData achievement { get; private set; }

        public static void Call(AchievementData achievement)
        {
            Call(new OnCloseAwardWindow(achievement));
        }
    }
}
