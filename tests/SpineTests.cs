/*
 * Tests the game's Spine-driven components on hand-built skeleton data. SlugAnimationTest must
 * activate a second skeleton when the body animation's event fires. DogAnimationSlotAutoChanger
 * must move the glasses attachment between the Glasses and GlassesLeft slots while the turn faces
 * left. DogAnimator must hook each skeleton's state events once while placing ears, wear and
 * jetpack effects. The run lengths below are chosen around animation times, counted in frames of
 * fixed length.
 */
using System;
using System.IO;
using System.Reflection;
using ExEvent;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class SpineTests
{
    [Fact]
    public void SlugAnimationTestShowsTheSecondSkeletonWhenTheBodyAnimationRaisesItsEvent()
    {
        EngineHost.Reset();
        SlugAnimationTest slug = null;
        SkeletonAnimation second = null;
        EngineHost.LoadScene(() =>
        {
            SkeletonDataAsset slugData = new SkeletonDataAsset { name = "Slug" };
            // Only the body animation and its Step event at 0.45 s are defined; the second
            // skeleton starts inactive, so its activation is what the test observes.
            slugData.GetSkeletonData(true).AddAnimation("CrawlingBody", 0.8f).AddEvent("Step", 0.45f);
            GameObject body = new GameObject("Slug");
            body.AddComponent<SkeletonAnimation>().skeletonDataAsset = slugData;
            slug = body.AddComponent<SlugAnimationTest>();
            slug.bodyAnim = "CrawlingBody";
            slug.UpdateBodyAnim = true;
            GameObject shell = new GameObject("Shell");
            second = shell.AddComponent<SkeletonAnimation>();
            shell.SetActive(false);
            slug.secondAnim = second;
        });

        // The first frame sets the body animation after the skeleton's own update, so it has played
        // 0.3 s after 0.4 s; its event is 0.45 s into each play.
        EngineHost.Run(0.4f, 0.1f);
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal("CrawlingBody", slug.GetComponent<SkeletonAnimation>().AnimationName);
        // With 0.1 s frames, the body has played 0.3 s by 0.4 s, short of the event at 0.45 s; two
        // more frames bring it to 0.5 s and the event fires.
        EngineHost.Run(0.2f, 0.1f);
        Assert.True(second.gameObject.activeSelf);
    }

    [Fact]
    public void DogAnimationSlotAutoChangerMovesTheWornGlassesToTheLeftSlotsWhileTheTurnFacesLeft()
    {
        EngineHost.Reset();
        SkeletonAnimation dog = null;
        EngineHost.LoadScene(() =>
        {
            SkeletonDataAsset dogData = new SkeletonDataAsset { name = "Dog" };
            // Turn lasts 3.6 s and loops, so its left-facing window from 1.3333 s to 3 s comes
            // back every 3.6 s.
            dogData.GetSkeletonData(true).AddAnimation("Turn", 3.6f);
            dogData.GetSkeletonData(true).AddSlot("Glasses", "Glasses_Round");
            dog = new GameObject("Dog").AddComponent<SkeletonAnimation>();
            dog.skeletonDataAsset = dogData;
            dog.loop = true;
            dog.AnimationName = "Idle";
            dog.gameObject.AddComponent<DogAnimationSlotAutoChanger>().animation = dog;
        });

        // Idle is not declared: one nominal second, facing right, so the glasses stay.
        EngineHost.Run(0.2f, 0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        Assert.Null(dog.skeleton.FindSlot("GlassesLeft").attachment);

        // The turn faces left from 1.3333 s to 3 s of its play.
        dog.AnimationName = "Turn";
        // One 0.1 s frame into the turn is still before 1.3333 s, so the glasses have not moved.
        EngineHost.Step(0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        // 1.4 s more brings the turn to 1.5 s, inside the left window.
        EngineHost.Run(1.4f, 0.1f);
        Assert.Null(dog.skeleton.FindSlot("Glasses").attachment);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("GlassesLeft").attachment.Name);
        // 1.7 s more reaches 3.2 s, past the window's end at 3 s.
        EngineHost.Run(1.7f, 0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        Assert.Null(dog.skeleton.FindSlot("GlassesLeft").attachment);

        // The second loop of the turn faces left again.
        EngineHost.Run(1.8f, 0.1f);
        // 1.8 s more makes 5.0 s, which in the 3.6 s loop is 1.4 s into the second play, inside
        // the window again.
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("GlassesLeft").attachment.Name);

        dog.AnimationName = "Idle";
        // Back on Idle, one frame puts the glasses back in Glasses and empties GlassesLeft.
        EngineHost.Step(0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        Assert.Null(dog.skeleton.FindSlot("GlassesLeft").attachment);
    }

    /// <summary>
    /// Sums the values of OnProgressAdd events of type PEE_ON_TREE, so the test can count pees
    /// raised through the ExEvent dispatcher.
    /// </summary>
    public class PeeListener : EventBehaviour
    {
        public float pee;

        [ExEventHandler(typeof(AchievementEvents.OnProgressAdd))]
        public void OnProgress(AchievementEvents.OnProgressAdd e)
        {
            if (e.type == AchievementConditionTypes.PEE_ON_TREE) pee += e.value;
        }
    }

    // The handlers that the game has put on a skeleton's state event.
    static int Handlers(SkeletonAnimation skeleton, string stateEvent)
    {
        // Reads the private delegate field behind one of the AnimationState events by reflection
        // and counts its invocation list; a null field means no handler.
        Delegate handlers = (Delegate)typeof(Spine.AnimationState).GetField(stateEvent, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(skeleton.state);
        return handlers == null ? 0 : handlers.GetInvocationList().Length;
    }

    [Fact]
    public void DogAnimatorHooksEachSkeletonOnceAndPlacesEarsWearAndJetOnTheSkeletonAndSideShown()
    {
        EngineHost.Reset();
        // The dispatcher's static instance is cleared so PeeListener subscribes to a fresh one.
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "spine-test-" + Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        DogAnimator dog = null;
        WearBehaviour hat = null;
        PeeListener listener = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            new GameObject("Sounds").AddComponent<SoundsController>();
            WearController wears = new GameObject("Wears").AddComponent<WearController>();
            // A hat that moves to its own slot while the dog lies dead.
            hat = new GameObject("Hat", typeof(GuidForObject)).AddComponent<WearBehaviour>();
            hat.GetComponent<GuidForObject>().ItemGUIDString = "hat";
            hat.slot = new WearBehaviour.SlotEntry { slot = "HatTop" };
            hat.attach = "Hat";
            hat.enableOnDeath = true;
            hat.deathAttachSlot = "HatDeath";
            wears.wears = new[] { hat };

            dog = new GameObject("Dog").AddComponent<DogAnimator>();
            SkeletonAnimation[] skeletons = new SkeletonAnimation[4];
            // Four skeletons under the dog, one each for the base, fear, sleep and eat roles
            // assigned below; only base and fear get slots.
            for (int i = 0; i < 4; i++)
            {
                skeletons[i] = new GameObject("Skeleton" + i).AddComponent<SkeletonAnimation>();
                skeletons[i].transform.SetParent(dog.transform);
                skeletons[i].skeletonDataAsset = new SkeletonDataAsset();
            }
            // The fear skeleton has a slot before its ears, so theirs are at other places than the base's.
            SkeletonData baseData = skeletons[0].skeletonDataAsset.GetSkeletonData(true);
            SkeletonData fearData = skeletons[1].skeletonDataAsset.GetSkeletonData(true);
            fearData.AddSlot("Body", "Body");
            foreach (SkeletonData data in new[] { baseData, fearData })
            {
                // Both skeletons use the same slot names, so the assertions tell them apart by
                // attachment names such as rEar and rEarFear.
                data.AddSlot("Thor_png/rEar", data == baseData ? "rEar" : "rEarFear");
                data.AddSlot("Thor_png/lEar", data == baseData ? "lEar" : "lEarFear");
            }
            foreach (string slot in new[] { "HatTop", "HatDeath" })
                baseData.DefaultSkin.AddAttachment(baseData.AddSlot(slot).Index, "Hat", new Attachment("Hat"));
            dog.baseAnimations = skeletons[0];
            dog.fearAnimations = skeletons[1];
            dog.sleepAnimations = skeletons[2];
            dog.eatAnimations = skeletons[3];
            foreach (string side in new[] { "Right", "Left" })
            {
                GameObject jet = new GameObject("Jet" + side);
                // Each side gets its own BalloonController, whose particles the jetpack assertions
                // read.
                GameObject particles = new GameObject("Particles" + side, typeof(ParticleEmitter), typeof(ParticleRenderer));
                BalloonController balloon = jet.AddComponent<BalloonController>();
                balloon.particles = particles.GetComponent<ParticleEmitter>();
                balloon.BalloonTransform = jet.transform;
                if (side == "Right") dog.jetPackJoyRideRight = balloon; else dog.jetPackJoyRideLeft = balloon;
            }
            listener = new GameObject("Listener").AddComponent<PeeListener>();
        });
        // One step runs the components' startup before their emitters are switched off, so emit
        // only turns on where ShowAnimation sets it.
        EngineHost.Step(0.02f);
        dog.jetPackJoyRideRight.particles.emit = dog.jetPackJoyRideLeft.particles.emit = false;

        try
        {
            // Idle, fear (the hat put on meanwhile) and idle again: the fear skeleton shows its own ears.
            dog.ShowAnimation(DogAnimations.Idle, null, false, true);
            dog.ShowAnimation(DogAnimations.FearIdle, null, false, true);
            // The ear slot is found by name because the fear skeleton's extra Body slot gives its
            // ears other indexes than the base's.
            Assert.Equal("rEarFear", dog.fearAnimations.skeleton.FindSlot("Thor_png/rEar").attachment.Name);
            WearController.Instance.SetWearAsBoughtAndPutOn(hat);
            // Putting on the hat while fear shows must not reset the fear skeleton's own ears.
            Assert.Equal("rEarFear", dog.fearAnimations.skeleton.FindSlot("Thor_png/rEar").attachment.Name);
            Assert.Equal("lEarFear", dog.fearAnimations.skeleton.FindSlot("Thor_png/lEar").attachment.Name);
            dog.ShowAnimation(DogAnimations.Idle, null, false, true);

            // A pee by the bush counts once, and after it (and a revive's reinit) each handler is there once.
            QuestBushTrigger.triggered = true;
            dog.ShowAnimation(DogAnimations.Pi, null, false, false);
            // Exactly 1: the pee counts once, not once per hooked skeleton.
            Assert.Equal(1f, listener.pee);
            EngineHost.Run(1.1f, 0.1f);
            dog.ReinitCurrentAnimator();
            // Start, End and Complete must each have exactly one handler after the pee and the
            // reinit; a count of 2 would mean the skeleton was hooked again.
            foreach (string stateEvent in new[] { "Start", "End", "Complete" })
                Assert.Equal(1, Handlers(dog.baseAnimations, stateEvent));

            // Death moves the hat to its slot and leaves it there.
            dog.ShowAnimation(DogAnimations.Death, null, false, false);
            Assert.Null(dog.baseAnimations.skeleton.FindSlot("HatTop").attachment);
            Assert.Equal("Hat", dog.baseAnimations.skeleton.FindSlot("HatDeath").attachment.Name);

            // The jetpack turned to the right plays the right effect.
            dog.ShowAnimation(DogAnimations.JetPack, null, true, true);
            // The third argument true goes with the right side here, so only the right balloon's
            // emitter is on.
            Assert.True(dog.jetPackJoyRideRight.particles.emit);
            Assert.False(dog.jetPackJoyRideLeft.particles.emit);
        }
        finally
        {
            // The static flag is reset even when an assertion fails, so other tests do not start
            // with it set.
            QuestBushTrigger.triggered = false;
        }
    }
}
