using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static StartTests;

/// <summary>
/// The tutorials, played through the example: the MOVE hint, the frame tutorial, the BAG hint.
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

        Assert.Equal(1, Regex.Matches(log, "> nothing named ArrowMOVE").Count);
        Assert.DoesNotContain("Exception", log);
        Assert.Contains("\"MOVE\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        Assert.Equal(25.0, Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")), 2);

        // Five bones in the bag, a sixth under the dog's dug cell.
        string bones = "<ItemsInBag>" + string.Concat(Enumerable.Repeat("<string>" + Bone + "</string>", 5)) + "</ItemsInBag>";
        Assert.Equal(1, Write(save, "UPDATE DBParametrData SET ObjectValue = replace(ObjectValue, '<ItemsInBag />', '" + bones + "') WHERE ParamID = 2700"));
        Assert.Equal(1, Write(save, "UPDATE DBDataItem SET PositionX = 25, PositionY = -1 WHERE OID = (SELECT MIN(OID) FROM DBDataItem WHERE Guid = '" + Bone + "')"));
        string pages = "";
        for (int i = 0; i < 14; i++)
            pages += "tap NextButton\nwait 0.5\n";

        log = Play(save, "wait 1\ntap ArrowMOVE\ntap ArrowBAG\ntap TutorialButton\nwait 1\n" + pages
            + "wait 1\ntap NextButton\nswipe down\nwait 1\nswipe down\nwait 3\ntap ArrowBAG\nquit\n");

        // The finished hint stays finished; the 14th page closes the window and time runs: the dog
        // digs down to the bone, the bag fills and the BAG hint shows.
        Assert.Contains("> nothing named ArrowMOVE", log);
        Assert.Equal(1, Regex.Matches(log, "> nothing named NextButton").Count);
        Assert.Equal(1, Regex.Matches(log, "> nothing named ArrowBAG").Count);
        Assert.DoesNotContain("Exception", log);
        Assert.True(Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")) < 0, "the dog dug down");
        Assert.Equal(6, Regex.Matches((string)Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 2700"), Bone).Count);
    }
}
