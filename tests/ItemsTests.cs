using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Picking items up and selling the bag at home, each game in its own process through the example;
/// an item's sale without its cost label, in this process.
/// </summary>
public class ItemsTests
{
    internal const string Bone = "6f1c2a0e-0001-4000-8000-000000000001";
    const string Gold = "6f1c2a0e-0005-4000-8000-000000000005";
    const string Part = "6f1c2a0e-0401-4000-8000-000000000401";

    static long Money(string save)
    {
        return Convert.ToInt64(StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = 200"));
    }

    // The bag holds count of the item, and the dog stands at the start again, for a resume.
    internal static void FillBag(string save, string guid, int count)
    {
        string items = "";
        for (int i = 0; i < count; i++)
            items += "<string>" + guid + "</string>";
        Assert.Equal(1, StartTests.Write(save, "UPDATE DBParametrData SET ObjectValue = @v, ObjectValueType = 'DBBagData' WHERE ParamID = 2700",
            "<DBBagData><ItemsInBag>" + items + "</ItemsInBag></DBBagData>"));
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 25 WHERE ParamID = 900");
    }

    [Fact]
    public void ThreeBonesInTheBagSellInTheTrashZone()
    {
        string save = StartTests.NewSave();
        // With an empty bag the walk home sells nothing.
        string log = StartTests.Play(save, "wait 1\nswipe right\nswipe right\nwait 2\nquit\n");
        Assert.Contains("Have no items", log);
        long before = Money(save);
        Assert.Equal(500L, before);
        FillBag(save, Bone, 3);

        log = StartTests.Play(save, "wait 1\nswipe right\nswipe right\nwait 6\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain(Bone, (string)StartTests.Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 2700"));
        Assert.Equal(before + 3 * 10, Money(save));
    }

    [Fact]
    public void AnItemWithoutACostLabelSellsAndGoes()
    {
        EngineHost.Reset();
        ItemBehaviour item = null;
        EngineHost.LoadScene(() =>
        {
            // Only the item and what its sale reads take part; the others' object stays asleep.
            GameObject controllers = new GameObject("Controllers");
            controllers.SetActive(false);
            DogBehaviour.instance = controllers.AddComponent<DogBehaviour>();
            controllers.AddComponent<MapController>();
            controllers.AddComponent<BuffController>();
            controllers.AddComponent<WearController>();
            controllers.AddComponent<MoneyController>().MoneyText = new List<Text>();
            GameObject go = new GameObject("Bone");
            go.AddComponent<Rigidbody2D>();
            item = go.AddComponent<ItemBehaviour>();
            item.SpriteRenderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            item.SpriteRenderer.transform.SetParent(go.transform, false);
            item.PickupTrigger = new GameObject("Pickup");
            item.PickupTrigger.transform.SetParent(go.transform, false);
            item.price = 10;
        });

        item.StartCoroutine(item.ToGoldAsCoroutine());
        EngineHost.Run(2f, 0.02f);

        Assert.Equal(10, MoneyController.Instance.Money);
        Assert.True(item == null, "the sold item is destroyed");
    }

    [Fact]
    public void GoldDugInAHeldSwipeAddsItsCountToTheMoneyInThatSwipe()
    {
        string save = StartTests.NewSave();
        StartTests.Play(save, "quit\n");
        // A gold coin alone in the second cell under the dog's start: the first swipe digs through it,
        // and the coin flies to the money on the screen, which follows the dog, within a second.
        StartTests.Write(save, "DELETE FROM DBDataStone WHERE PositionX = 25 AND PositionY = 1");
        StartTests.Write(save, "DELETE FROM DBDataBox WHERE PositionX = 25 AND PositionY > -2 AND PositionY < -1");
        StartTests.Write(save, "DELETE FROM DBDataItem WHERE PositionX = 25 AND PositionY = -1");
        Assert.Equal(1, StartTests.Write(save, "UPDATE DBDataItem SET PositionX = 25, PositionY = -1 WHERE OID = (SELECT MIN(OID) FROM DBDataItem WHERE Guid = @v)", Gold));
        // A portal part in the cell under it goes to the portal's bag, in a save that keeps the created
        // parts' list (empty).
        Assert.Equal(1, StartTests.Write(save, "UPDATE DBDataItem SET PositionX = 25, PositionY = -2 WHERE Guid = @v", Part));
        StartTests.Write(save, "INSERT INTO DBParametrData (Level, ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, ObjectValue, ObjectValueType) "
            + "VALUES (0, 4900, 0, '0001-01-01 00:00:00', '', 0, 0, '<DBDataPortal><CREATED_PARTS_PARAM_ID /></DBDataPortal>', 'DBDataPortal')");
        long golds = Convert.ToInt64(StartTests.Read(save, "SELECT COUNT(*) FROM DBDataItem WHERE Guid = @v", Gold));
        long before = Money(save);

        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 1\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.Equal(before + 1, Money(save));
        Assert.Equal(golds - 1, Convert.ToInt64(StartTests.Read(save, "SELECT COUNT(*) FROM DBDataItem WHERE Guid = @v", Gold)));
        Assert.Contains("<PARTS_IN_BAG_PARAM_ID>\n    <string>" + Part + "</string>", (string)StartTests.Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 4900"));
    }

    static GameObject WithGuid(Guid guid)
    {
        GameObject go = new GameObject("Item");
        go.AddComponent<GuidForObject>().ItemGUIDString = guid.ToString();
        return go;
    }

    [Fact]
    public void ThePrefabSearchFindsInASecondListAndAnAbsentGuidIsNull()
    {
        EngineHost.Reset();
        Guid bone = Guid.NewGuid(), gold = Guid.NewGuid();
        List<GameObject> first = new List<GameObject> { WithGuid(bone) };
        List<GameObject> second = new List<GameObject> { WithGuid(gold) };

#pragma warning disable 618
        Assert.Same(first[0], ExPrefabSearcher.Search(first, bone));
        Assert.Same(second[0], ExPrefabSearcher.Search(second, gold));
        // The second list is cached now; a guid that it does not hold is not found.
        Assert.Null(ExPrefabSearcher.Search(second, bone));
#pragma warning restore 618
    }
}
