/*
 * Runs the shop through whole game sessions with StartTests. Each test makes a new save, plays a
 * script of waits and taps, then reads DBParametrData rows straight from the save to check
 * balances, bought items, ad counts and the worn cap. One test instead builds the crystal
 * controller in this process and watches its label.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop and the wear, each game in its own process through the example (see StartTests); the
/// crystals' label after an ad, in this process.
/// </summary>
public class ShopTests
{
    const string Tnt = "6f1c2a0e-0103-4000-8000-000000000103";
    const string Cap = "6f1c2a0e-0106-4000-8000-000000000106";

    /// <summary>
    /// Reads the IntValue of one parameter row from a save and converts the query result to long
    /// for the equality checks.
    /// </summary>
    static long Param(string save, int id)
    {
        return Convert.ToInt64(StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = " + id));
    }

    [Fact]
    public void ATntBoughtForGoldLandsInASlotAndTheMoneyFallsByItsCost()
    {
        string save = StartTests.NewSave();
        StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\ntap BuyTNT\nwait 1\nquit\n");

        // The starting 500 minus the TNT's cost of 50.
        Assert.Equal(500L - 50, Param(save, 200));
        Assert.Contains(Tnt, (string)StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 1400"));

        // Short of gold the alert shows; its OK button closes it, so a second tap finds nothing.
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 40 WHERE ParamID = 200");
        string log = StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\ntap BuyTNT\nwait 1\ntap AlertOk\nwait 1\ntap AlertOk\nquit\n");

        // The alert's first OK closes it, so exactly one later tap reports nothing named AlertOk,
        // and the balance stays at the 40 written before.
        Assert.Single(Regex.Matches(log, "> nothing named AlertOk"));
        Assert.Equal(40L, Param(save, 200));
    }

    [Fact]
    public void ARealMoneyProductReachesTheStoreEndsUnpaidAndGrantsNothing()
    {
        string save = StartTests.NewSave();
        string log = StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\ntap BuyCrystals\nwait 1\nquit\n");

        Assert.Contains("Billing: the purchase of crystals ends unpaid", log);
        // Row 2500 stays at its starting 6, so the unpaid purchase added nothing.
        Assert.Equal(6L, Param(save, 2500));
    }

    [Fact]
    public void AnAdGivesOneCrystalTheFourthIsRefusedAndEightHoursLaterTheyComeBack()
    {
        string save = StartTests.NewSave();
        string ad = "tap DonatAd\nwait 1\n";
        // Four ad taps: three grant a crystal each (6 + 3), and the fourth finds no DonatAd
        // button, as the log line shows; row 2600 reads 0 after the three.
        string log = StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\n" + ad + ad + ad + ad + "quit\n");

        Assert.Contains("> nothing named DonatAd", log);
        Assert.Equal(6L + 3, Param(save, 2500));
        Assert.Equal(0L, Param(save, 2600));

        // The first ad's time, as saved, more than eight hours back.
        StartTests.Write(save, "UPDATE DBParametrData SET DateTimeValue = '2000-01-01 00:00:00' WHERE ParamID = 2600");
        // With the saved time pushed back, one more ad is granted: row 2500 reaches 6 + 4 and row
        // 2600 reads 2.
        StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\n" + ad + "quit\n");

        Assert.Equal(6L + 4, Param(save, 2500));
        Assert.Equal(2L, Param(save, 2600));
    }

    [Fact]
    public void AnAdsCrystalCountsUpOnTheCrystalsLabel()
    {
        EngineHost.Reset();
        Application.persistentDataPath = StartTests.NewSave();
        CrystalController crystals = null;
        Text label = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            label = new GameObject("CrystalsLabel").AddComponent<Text>();
            crystals = new GameObject("Crystals").AddComponent<CrystalController>();
            crystals.CrystalText = new List<Text> { label };
        });
        // A tenth of a second of frames lets the controller show the save's starting 6 on the
        // label.
        EngineHost.Run(0.1f, 0.02f);
        Assert.Equal("6", label.text);

        crystals.OnShowAD();
        // 1.5 s of frames gives the label time to count from 6 up to 7.
        EngineHost.Run(1.5f, 0.02f);

        Assert.Equal(7, crystals.Crystals);
        Assert.Equal("7", label.text);
    }

    [Fact]
    public void AShareFromTheShopPutsOnTheCapWhichSellsForHalfAsMuchAgain()
    {
        string save = StartTests.NewSave();
        StartTests.Play(save, "wait 1\ntap OpenShop\nwait 1\ntap DonatShare\nwait 1\nquit\n");

        Assert.Equal(Cap, StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 5000"));
        // The share also records shareDialog in PlayerPrefs.json inside the save folder.
        Assert.Contains("\"shareDialog\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));

        // With two bones in the bag, the expected gold is 500 + 2 × 10 × 3 / 2 = 530: each bone's
        // 10 is raised by half while the cap is worn.
        ItemsTests.FillBag(save, ItemsTests.Bone, 2);
        StartTests.Play(save, "wait 1\nswipe right\nswipe right\nwait 6\nquit\n");

        Assert.Equal(500L + 2 * 10 * 3 / 2, Param(save, 200));
    }
}
