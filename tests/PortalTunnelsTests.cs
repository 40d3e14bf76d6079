using System;
using System.IO;
using Xunit;

/// <summary>
/// The portal and the tunnel, played through the example: parts in the bag brought to the portal, and
/// the dog going through the pair of gates.
/// </summary>
public class PortalTunnelsTests
{
    const string Part = "6f1c2a0e-040{0}-4000-8000-00000000040{0}";

    static string Taps(int comics)
    {
        string tap = "tap Comics" + comics + "(Clone)\nwait 2\n";
        return tap + tap + tap;
    }

    [Fact]
    public void PartsInTheBagArePlacedAtThePortalAndTheLastOneShowsTheFullPortal()
    {
        string save = StartTests.NewGame("wait 1\nquit\n");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 41 WHERE ParamID = 900");
        StartTests.Write(save, "INSERT INTO DBParametrData (Level, ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, ObjectValue, ObjectValueType) "
            + "VALUES (0, 4900, 0, '0001-01-01 00:00:00', '', 0, 0, '<DBDataPortal><level>0</level><OID>-1</OID><PARTS_IN_BAG_PARAM_ID><string>"
            + string.Format(Part, 1) + "</string><string>" + string.Format(Part, 2) + "</string></PARTS_IN_BAG_PARAM_ID></DBDataPortal>', 'DBDataPortal')");

        // A swipe right ends in the portal's zone; its bar starts the first part's comic, whose end places both.
        string log = StartTests.Play(save, "swipe right\nwait 3\n" + Taps(3) + "wait 1\nquit\n");

        string portal = (string)StartTests.Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 4900");
        Assert.Contains("<COLLECTED_PARTS_PARAM_ID>\n    <string>" + string.Format(Part, 1) + "</string>\n    <string>" + string.Format(Part, 2) + "</string>\n  </COLLECTED_PARTS_PARAM_ID>", portal);
        Assert.Contains("<PARTS_IN_BAG_PARAM_ID />", portal);
        Assert.Contains("\"comics_3\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        Assert.DoesNotContain("Exception", log);

        // The last part: placed at once, then the whole portal's comic; the next visit opens the end's shop page.
        StartTests.Write(save, "UPDATE DBParametrData SET ObjectValue = replace(ObjectValue, '<PARTS_IN_BAG_PARAM_ID />', '<PARTS_IN_BAG_PARAM_ID><string>"
            + string.Format(Part, 3) + "</string></PARTS_IN_BAG_PARAM_ID>') WHERE ParamID = 4900");
        log = StartTests.Play(save, "swipe left\nswipe right\nwait 3\n" + Taps(5) + "swipe left\nswipe right\nwait 2\ntap BuyHelpDev1\nwait 1\nquit\n");

        portal = (string)StartTests.Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 4900");
        Assert.Contains("<string>" + string.Format(Part, 3) + "</string>\n  </COLLECTED_PARTS_PARAM_ID>", portal);
        Assert.Contains("\"comics_5\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        Assert.Contains("Billing: the purchase of gold_1000 ends unpaid", log);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void TheDogBuysTheTunnelGoesThroughItStandsAtThePairAndThePairIsSaved()
    {
        string save = StartTests.NewGame("wait 1\nquit\n");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 11 WHERE ParamID = 900");

        // The first stay in the gate at x 8 buys its type (100 gold); out and in again, the dog comes out at x 48.
        string log = StartTests.Play(save, "swipe left\nwait 2\nswipe right\nswipe left\nwait 3\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.Equal(400L, Convert.ToInt64(StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = 200")));
        Assert.Equal(48.0, Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")), 2);
        Assert.InRange(Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")), 0.9, 1.1);
        Assert.Equal("0", StartTests.Read(save, "SELECT ByedTypes FROM DBDataTunnel WHERE Class = 0"));
        Assert.Equal(2L, StartTests.Count(save, "DBDataTunnel WHERE Class = 1 AND Type = 0 AND PositionX IN (8, 48)"));

        // Resumed, the saved pair takes the scene's place and leads back.
        log = StartTests.Play(save, "swipe left\nswipe right\nwait 3\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.Equal(3L, StartTests.Count(save, "DBDataTunnel"));
        Assert.Equal(8.0, Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")), 2);
        Assert.InRange(Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")), 0.9, 1.1);
    }
}
