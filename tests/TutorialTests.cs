/*
 * Plays the game through text scripts and checks what it leaves behind. Play runs a script against
 * a save folder and returns the log, and NewSave, Read and Write come from StartTests. The first
 * test plays the same save twice, editing its database between the runs, then checks the log's
 * failed taps, PlayerPrefs.json and database values. The second test builds a small scene by hand
 * and shows and hides the frame window three times, counting its pages each time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StartTests;

/// <summary>
/// The tutorials, played through the example: the MOVE hint, the frame tutorial, the BAG hint; the
/// frame window's pages, in this process.
/// </summary>
public class TutorialTests
{
    const string Bone = "6f1c2a0e-0001-4000-8000-000000000001";

    [Fact]
    public void TheTutorialButtonEndsTheMoveHintTheFramesStopTimeAndAFullBagShowsTheBagHint()
    {
        string save = NewSave();
        // A new game shows the MOVE hint; the frame tutorial stops time, so a run asked for meanwhile waits.
        string log = Play(save, "wait 1\ntap ArrowMOVE\ntap TutorialButton\nwait 1\nswipe right\nwait 1\ntap ArrowMOVE\nquit\n");

        // The first tap on ArrowMOVE works; the one after the swipe finds nothing, because the
        // hint has ended, so there is exactly one failure.
        Assert.Equal(1, Regex.Matches(log, "> nothing named ArrowMOVE").Count);
        Assert.DoesNotContain("Exception", log);
        // PlayerPrefs are saved as JSON, and MOVE holds the integer 1 once its hint is done, so
        // the second run does not show it again.
        Assert.Contains("\"MOVE\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        Assert.Equal(25.0, Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")), 2);

        // Five bones in the bag, a sixth under the dog's dug cell.
        string bones = "<ItemsInBag>" + string.Concat(Enumerable.Repeat("<string>" + Bone + "</string>", 5)) + "</ItemsInBag>";
        // Write returns the number of rows changed, so 1 means the bag row exists; replace only
        // adds the bones where the stored XML has the empty self-closing ItemsInBag element.
        Assert.Equal(1, Write(save, "UPDATE DBParametrData SET ObjectValue = replace(ObjectValue, '<ItemsInBag />', '" + bones + "') WHERE ParamID = 2700"));
        // MIN(OID) picks a single row among the items with this Guid, so only one bone is moved.
        Assert.Equal(1, Write(save, "UPDATE DBDataItem SET PositionX = 25, PositionY = -1 WHERE OID = (SELECT MIN(OID) FROM DBDataItem WHERE Guid = '" + Bone + "')"));
        string pages = "";
        // Fourteen NextButton taps with half-second waits step through the window; the fourteenth
        // closes it.
        for (int i = 0; i < 14; i++)
            pages += "tap NextButton\nwait 0.5\n";

        log = Play(save, "wait 1\ntap ArrowMOVE\ntap ArrowBAG\ntap TutorialButton\nwait 1\n" + pages
            + "wait 1\ntap NextButton\nswipe down\nwait 1\nswipe down\nwait 3\ntap ArrowBAG\nquit\n");

        // The finished hint stays finished; the 14th page closes the window and time runs: the dog
        // digs down to the bone, the bag fills and the BAG hint shows.
        Assert.Contains("> nothing named ArrowMOVE", log);
        // The fifteenth NextButton tap is the only one that fails, since the window closed on the
        // fourteenth.
        Assert.Equal(1, Regex.Matches(log, "> nothing named NextButton").Count);
        // The ArrowBAG tap before the dig fails; the tap after the dig succeeds because the full
        // bag shows the hint.
        Assert.Equal(1, Regex.Matches(log, "> nothing named ArrowBAG").Count);
        Assert.DoesNotContain("Exception", log);
        Assert.True(Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")) < 0, "the dog dug down");
        // Six bones: the five written into the bag plus the one dug up.
        Assert.Equal(6, Regex.Matches((string)Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 2700"), Bone).Count);
    }

    [Fact]
    public void EachShowOfTheFrameWindowGivesEachFrameAPageOfItsOwn()
    {
        // Reset clears engine state left by other tests before this scene is built.
        EngineHost.Reset();
        Application.dataPath = LocalizationTests.DataFolder();
        FrameTutorialWindow window = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("Sounds").AddComponent<SoundsController>();
            new GameObject("FrameTutorial").AddComponent<FrameTutorialController>();
            GameObject ui = new GameObject("UI");
            // Adding components to an inactive object puts off their Awake, so the instance and
            // popup canvas are set here by hand.
            ui.SetActive(false);
            InterfaceController.instance = ui.AddComponent<InterfaceController>();
            InterfaceController.instance.popupCanvas = new GameObject("PopupCanvas", typeof(RectTransform)).AddComponent<Canvas>();

            GameObject go = new GameObject("FrameTutorialWindow", typeof(RectTransform));
            window = go.AddComponent<FrameTutorialWindow>();
            window.CanvasGroup = go.AddComponent<CanvasGroup>();
            window.animation = go.AddComponent<Animation>();
            window.animation.AddClip(new AnimationClip("In", 0.3f), "In");
            window.animation.AddClip(new AnimationClip("Out", 0.3f), "Out");
            window.layout = go.AddComponent<HorizontalLayoutGroup>();
            window.scrollRect = new GameObject("Scroll", typeof(RectTransform)).AddComponent<ScrollRect>();
            window.scrollRect.gameObject.AddComponent<HorizontalScrollSnap>();
            window.elementsParent = window.scrollRect.content = (RectTransform)new GameObject("Pages", typeof(RectTransform)).transform;
            window.disabledElementsParent = new GameObject("Pool").transform;
            window.counterPrefab = new GameObject("Counter");
            // The counter prefab gets an Off child, and that child holds an On child.
            new GameObject("Off").transform.SetParent(window.counterPrefab.transform);
            new GameObject("On").transform.SetParent(window.counterPrefab.transform.GetChild(0));
            window.prefab = EngineHost.MarkPrefab(new GameObject("Page", typeof(RectTransform)));
            FrameTutorialWindowElement page = window.prefab.AddComponent<FrameTutorialWindowElement>();
            page.image = window.prefab.AddComponent<Image>();
            page.name = new GameObject("Name").AddComponent<Text>();
            page.text = new GameObject("Text").AddComponent<Text>();
            page.name.transform.SetParent(window.prefab.transform);
            page.text.transform.SetParent(window.prefab.transform);
            // The window starts inactive; Show activates it, and the check at the end of each
            // round expects Hide to turn it off again.
            go.SetActive(false);
        });

        // One frame, twice, then two frames: each of the two has its page.
        for (int i = 0; i < 3; i++)
        {
            if (i < 2)
                window.Show(FrameTutorialTypes.MOVE);
            else
                window.Show(new[] { FrameTutorialTypes.MOVE, FrameTutorialTypes.DIG }, false);
            // One second in 0.02 s steps (50 steps) is longer than the 0.3 s In clip.
            EngineHost.Run(1f, 0.02f);
            // The count matches the frames of this show only, so pages from the last show are not
            // left under elementsParent.
            Assert.Equal(i < 2 ? 1 : 2, window.elementsParent.childCount);
            window.Hide();
            EngineHost.Run(1f, 0.02f);
            Assert.False(window.gameObject.activeSelf);
        }
    }
}
