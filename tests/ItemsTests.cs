using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ExEvent;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemsTests
{
    [Fact]
    public void GoldWonByRollIsAddedToTheWallet()
    {
        EngineHost.Reset();
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "items-test-" + System.Guid.NewGuid());
        MoneyController money = null;
        GoldAsGoods gold = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            new GameObject("Sounds").AddComponent<SoundsController>();
            money = new GameObject("Money").AddComponent<MoneyController>();
            money.MoneyText = new List<Text>();
            gold = new GameObject("Gold").AddComponent<GoldAsGoods>();
        });
        Assert.Equal(500, money.Money);

        gold.OnGetByRoll(120, true);
        EngineHost.Run(1f, 0.1f);

        Assert.Equal(620, money.Money);
    }
}
