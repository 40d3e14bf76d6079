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
        EngineHost.Step(0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        EngineHost.Run(1.4f, 0.1f);
        Assert.Null(dog.skeleton.FindSlot("Glasses").attachment);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("GlassesLeft").attachment.Name);
        EngineHost.Run(1.7f, 0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        Assert.Null(dog.skeleton.FindSlot("GlassesLeft").attachment);

        // The second loop of the turn faces left again.
        EngineHost.Run(1.8f, 0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("GlassesLeft").attachment.Name);

        dog.AnimationName = "Idle";
        EngineHost.Step(0.1f);
        Assert.Equal("Glasses_Round", dog.skeleton.FindSlot("Glasses").attachment.Name);
        Assert.Null(dog.skeleton.FindSlot("GlassesLeft").attachment);
    }
}
