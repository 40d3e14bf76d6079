using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The bag's slots, the kennel chest and the useable items, each game in its own process through the
/// example (see StartTests), from a game whose intro comic is over.
/// </summary>
public class InventoryTests
{
    const string Beacon = "6f1c2a0e-0104-4000-8000-000000000104";
    const string Torch = "6f1c2a0e-0105-4000-8000-000000000105";

    // The items of the bag (1400) or the chest (1300) as saved: place -> guid.
    static Dictionary<int, string> Places(string save, int id)
    {
        string saved = (string)StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = " + id);
        return XDocument.Parse(saved).Root.Elements("SaveItemData").ToDictionary(e => (int)e.Element("pairKey"), e => (string)e.Element("item"));
    }

    static long Dug(string save, int x, int y)
    {
        return StartTests.Count(save, "DBDataUBlock WHERE BlockType = 0 AND PositionX = " + x + " AND PositionY = " + y);
    }

    [Fact]
    public void ABagItemDraggedIntoTheKennelChestIsSavedThereAndGoneFromTheBag()
    {
        string save = StartTests.NewGame("wait 1\ntap OpenShop\nwait 1\ntap BuyTorch\ntap BuyTorch\ntap BuyBeacon\nwait 1\nquit\n");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 23 WHERE ParamID = 900");
        // A save whose empty chest and keys were never written loads the bag all the same.
        Assert.Equal(2, StartTests.Write(save, "DELETE FROM DBParametrData WHERE ParamID IN (1300, 1500)"));

        StartTests.Play(save, "wait 1\nswipe left\nwait 1\ntap KennelChest\nwait 1\ndrag BagSlot0 ChestSlot0\nwait 1\nquit\n");

        Assert.Equal(new Dictionary<int, string> { { 0, Torch } }, Places(save, 1300));
        Assert.Equal(new Dictionary<int, string> { { 1, Torch }, { 2, Beacon } }, Places(save, 1400));

        // The beacon swaps with the chest's torch, which then shows in the bag and is dragged on; a bag
        // slot emptied by a use while the window showed its torch takes that torch.
        string log = StartTests.Play(save, "wait 1\ntap KennelChest\nwait 1\ndrag BagSlot2 ChestSlot0\ndrag BagSlot2 ChestSlot1\n"
            + "tap KennelChestClose\ntap Slot1\nwait 1\ntap KennelChest\nwait 1\ndrag ChestSlot1 BagSlot1\nwait 1\nquit\n");

        Assert.DoesNotContain("> nothing", log);
        Assert.Equal(new Dictionary<int, string> { { 0, Beacon } }, Places(save, 1300));
        Assert.Equal(new Dictionary<int, string> { { 1, Torch } }, Places(save, 1400));
    }

    // A chest place set (as a first run's defaults are) or cleared is written by the next save of what
    // changed; a null item given to SetItemToSlot changes nothing.
    [Fact]
    public void AChestPlaceSetOrClearedIsSavedByTheNextSave()
    {
        EngineHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "inventory-test-" + System.Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        InventoryItemsController inventory = null;
        AbstractItem torch = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            GameObject go = new GameObject("Torch");
            go.AddComponent<GuidForObject>().ItemGUIDString = Torch;
            torch = go.AddComponent<LighterBehaviour>();
            inventory = new GameObject("Inventory").AddComponent<InventoryItemsController>();
            inventory.resourcePath = "Items";
        });

        inventory.SetItemToChestSlot(torch, 0);
        inventory.Save(false);
        Assert.Contains(Torch, DBController.Instance.GetParamData(1300).StringValue);

        inventory.ClearSlot(false, 0);
        inventory.Save(false);
        Assert.DoesNotContain(Torch, DBController.Instance.GetParamData(1300).StringValue);

        inventory.SetItemToSlot(torch, true);
        inventory.SetItemToSlot(null, true);
        Assert.Equal(new[] { 0 }, inventory.inventoryItems.Keys);
    }

    [Fact]
    public void ATntUsedFromASlotEmptiesTheBlocksAroundTheDogAndLeavesTheBag()
    {
        // Four cells down, the TNT set, the jetpack out of its way; a second tap finds the slot empty.
        string save = StartTests.NewGame("wait 1\ntap OpenShop\nwait 1\ntap BuyTNT\nwait 1\ntap DonatClose\nwait 1\n"
            + "swipe down\nwait 1\ntap Slot0\nswipe up\nwait 3\ntap Slot0\nwait 1\nquit\n");

        Assert.Empty(Places(save, 1400));
        foreach (int[] cell in new[] { new[] { 23, -3 }, new[] { 27, -3 }, new[] { 24, -4 }, new[] { 26, -4 }, new[] { 25, -5 } })
            Assert.Equal(1L, Dug(save, cell[0], cell[1]));
    }

    [Fact]
    public void ABeaconUsedFromASlotIsSetAtTheDogAndSaved()
    {
        string save = StartTests.NewGame("wait 1\ntap OpenShop\nwait 1\ntap BuyBeacon\nwait 1\ntap DonatClose\nwait 1\ntap Slot0\nwait 1\nquit\n");

        Assert.Empty(Places(save, 1400));
        Assert.Equal(1L, StartTests.Count(save, "DBDataUseableItem WHERE Guid = '" + Beacon + "' AND PositionX = 25"));
    }

    [Fact]
    public void ALockedSlotIsUnlockedForItsCrystalsAndWithTooFewTheShopOpensAndTheSlotsStay()
    {
        string save = StartTests.NewGame("wait 1\ntap Slot3\nwait 1\ntap Slot4\nwait 1.5\ntap BuyTNT\ntap DonatClose\nwait 1\ntap Slot0\nwait 1\nquit\n");

        Assert.Equal("000011", StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 1450"));
        Assert.Equal(6L - 5, StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = 2500"));
        // The shop took the purchase, and the TNT was used from its slot.
        Assert.Equal(500L - 50, StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = 200"));
        Assert.Empty(Places(save, 1400));
    }
}
