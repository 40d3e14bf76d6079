/*
 * Tests achievement progress in a hosted scene. One test drives a QuestDogAnalizer by moving an
 * inactive dog, sums the OnProgressAdd events it raises and checks that the dog's state switches
 * the run sound. The other sends OnProgressAdd events straight to an AchievementStage and waits
 * for its completion event. Both tests reset the engine host and EventDispatcher's static instance
 * first, then build their objects inside LoadScene. The listeners receive events through their
 * ExEventHandler attributes.
 */
using System.Reflection;
using ExEvent;
using UnityEngine;
using Xunit;

public class AchievementEventsTests
{
    public class CompletionListener : EventBehaviour
    {
        /// <summary>
        /// Stays null until a completion event arrives, then holds the stage carried by the last
        /// one.
        /// </summary>
        public AchievementStage completed;

        [ExEventHandler(typeof(AchievementEvents.OnCompleteAchievementStage))]
        public void OnComplete(AchievementEvents.OnCompleteAchievementStage e)
        {
            completed = e.stage;
        }
    }

    public class ProgressListener : EventBehaviour
    {
        public float fall, run;

        [ExEventHandler(typeof(AchievementEvents.OnProgressAdd))]
        public void OnProgress(AchievementEvents.OnProgressAdd e)
        {
            // Sums by condition type; events of any other type are ignored.
            if (e.type == AchievementConditionTypes.DOG_FALL) fall += e.value;
            if (e.type == AchievementConditionTypes.DOG_RUN) run += e.value;
        }
    }

    [Fact]
    public void TheDogAnalizerCountsOneForEachUnitTheDogFallsOrRunsAndTheRunsSoundStopsAtAJump()
    {
        EngineHost.Reset();
        // Clears EventDispatcher's private static instance through reflection, so listeners
        // registered by an earlier test don't receive this test's events.
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DogBehaviour dog = null;
        SoundsController sounds = null;
        ProgressListener listener = null;
        EngineHost.LoadScene(() =>
        {
            sounds = new GameObject("Sounds").AddComponent<SoundsController>();
            for (int i = 0; i < sounds.IdleClips.Length; i++)
                sounds.IdleClips[i] = new AudioClip { name = "Idle" + i };
            // Only the dog's state and place are read: its object stays asleep.
            GameObject dogObject = new GameObject("Dog");
            dogObject.SetActive(false);
            dog = dogObject.AddComponent<DogBehaviour>();
            // The analizer on an object of its own, away from the dog.
            QuestDogAnalizer analizer = new GameObject("Analizer").AddComponent<QuestDogAnalizer>();
            analizer.transform.position = new Vector3(5, 5, 0);
            analizer.dogBehaviour = dog;
            analizer.dogTransform = dog.transform;
            analizer.DeathContoller = dogObject.AddComponent<DeathContoller>();
            listener = new GameObject("Listener").AddComponent<ProgressListener>();
        });

        // The dog stands a frame, then falls 2.5 units and runs 2.5 units, a tenth a frame: two units
        // of progress each.
        EngineHost.Step(0.02f);
        dog.state = MovementState.Fall;
        for (int i = 0; i < 25; i++)
        {
            dog.transform.position += Vector3.down * 0.1f;
            EngineHost.Step(0.02f);
        }
        dog.state = MovementState.Run;
        for (int i = 0; i < 25; i++)
        {
            dog.transform.position += Vector3.right * 0.1f;
            EngineHost.Step(0.02f);
        }

        // These are exact float sums: each 2.5-unit leg yields 2, so the leftover half unit adds
        // nothing to either total.
        Assert.Equal(2f, listener.fall);
        Assert.Equal(2f, listener.run);

        // The run's sound loop (played again as the run goes on) stops when the dog jumps back from a
        // block it can't dig.
        dog.state = MovementState.Run;
        // No frame is stepped after the state is set, so the sound must start and stop inside the
        // state change itself.
        Assert.Contains(sounds.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
        dog.state = MovementState.CancelDig;
        Assert.DoesNotContain(sounds.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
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

        // DIG_ITEM is not the stage's condition, so its 5 adds nothing.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 5);
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 2);
        // This is 2 of the condition's maxProgress of 3, so the stage is not yet complete.
        Assert.Equal(2f, stage.progress);
        Assert.Null(listener.completed);

        // The third unit reaches maxProgress 3, and the completion event carries this very stage.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);
        Assert.Same(stage, listener.completed);
        Assert.Equal(AchievementStageStatus.COMPLETED, stage.status);
    }
}
