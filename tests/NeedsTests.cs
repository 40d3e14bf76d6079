using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NeedsTests
{
    [Fact]
    public void AnEnergyUpgradeRaisesTheMaximumAndFillsTheBarToIt()
    {
        EngineHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "needs-test-" + System.Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        EnergyController energy = null;
        UpgradeWindowPanel upgrader = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            upgrader = new GameObject("EnergyUpgrade").AddComponent<UpgradeWindowPanel>();
            upgrader.MaxValues = new float[] { 100, 120, 150 };
            CircleBarBehaviour bar = new GameObject("EnergyBar").AddComponent<CircleBarBehaviour>();
            bar.fill = new GameObject("Fill", typeof(RectTransform)).AddComponent<Image>();
            bar.glow = new GameObject("Glow");
            energy = new GameObject("Energy").AddComponent<EnergyController>();
            energy.Bar = bar;
            energy.Upgrader = upgrader;
        });
        Assert.Equal(100f, energy.Value);
        energy.SetEnergy(40, true);
        Assert.Equal(40f, energy.Value);

        upgrader.Upgrade();

        Assert.Equal(120f, energy.Value);
        Assert.Equal(0f, energy.GetHavenoEnergy());
        Assert.Equal(1, UpgradeWindowPanel.GetLevel(2));
    }
}
