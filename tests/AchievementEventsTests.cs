using System.Reflection;
using ExEvent;
using UnityEngine;
using Xunit;

public class AchievementEventsTests
{
    public class CompletionListener : EventBehaviour
    {
        public AchievementStage completed;

        [ExEventHandler(typeof(AchievementEvents.OnCompleteAchievementStage))]
        public void OnComplete(AchievementEvents.OnCompleteAchievementStage e)
        {
            completed = e.stage;
        }
    }

    [Fact]
    public void ProgressOfItsConditionCompletesTheStage()
    {
        EngineHost.Reset();
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AchievementData data = new AchievementData
        {
            Guid = "dig",
            conditions = new[] { new AchievementData.Condition { type = AchievementConditionTypes.DIG_CELL, maxProgress = 3 } }
        };
        AchievementStage stage = null;
        CompletionListener listener = null;
        EngineHost.LoadScene(() =>
        {
            listener = new GameObject("Listener").AddComponent<CompletionListener>();
            stage = new GameObject("Stage").AddComponent<AchievementStage>();
            stage.Init(data, 0);
        });

        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 5);
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 2);
        Assert.Equal(2f, stage.progress);
        Assert.Null(listener.completed);

        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);
        Assert.Same(stage, listener.completed);
        Assert.Equal(AchievementStageStatus.COMPLETED, stage.status);
    }
}
