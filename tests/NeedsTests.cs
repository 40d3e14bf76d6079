/*
 * Tests the need controllers against their upgrade panels and the database: an energy upgrade must
 * move to the next maximum and refill to it, and Load must take the saved food and health values
 * from DBParametrData rows. Each scene adds the SQLite and DB controllers first. It then builds an
 * UpgradeWindowPanel with its MaxValues and a CircleBarBehaviour with fill and glow, and wires
 * both into the need controller before that controller starts.
 */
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
        // The starting value of 100 is MaxValues[0], the first level.
        Assert.Equal(100f, energy.Value);
        energy.SetEnergy(40, true);
        Assert.Equal(40f, energy.Value);

        upgrader.Upgrade();

        // After one Upgrade the maximum is MaxValues[1] = 120 and the value is filled up to it, so
        // GetHavenoEnergy is expected to return 0.
        Assert.Equal(120f, energy.Value);
        Assert.Equal(0f, energy.GetHavenoEnergy());
        Assert.Equal(1, UpgradeWindowPanel.GetLevel(2));
    }

    [Fact]
    public void LoadSetsTheSavedFoodAndHealth()
    {
        EngineHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "needs-test-" + System.Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        FoodController food = null;
        HealthController health = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            food = new GameObject("Food").AddComponent<FoodController>();
            health = new GameObject("Health").AddComponent<HealthController>();
            // Both controllers get the same upgrader and bar wiring; the branch assigns them
            // separately because FoodController and HealthController are different types.
            foreach (MonoBehaviour need in new MonoBehaviour[] { food, health })
            {
                UpgradeWindowPanel upgrader = new GameObject(need.name + "Upgrade").AddComponent<UpgradeWindowPanel>();
                // A single maximum of 100 gives each bar the starting value asserted below.
                upgrader.MaxValues = new float[] { 100 };
                CircleBarBehaviour bar = new GameObject(need.name + "Bar").AddComponent<CircleBarBehaviour>();
                bar.fill = new GameObject("Fill", typeof(RectTransform)).AddComponent<Image>();
                bar.glow = new GameObject("Glow");
                if (need == food) { food.Bar = bar; food.Upgrader = upgrader; }
                else { health.Bar = bar; health.Upgrader = upgrader; }
            }
        });
        Assert.Equal(100f, food.Value);
        Assert.Equal(100f, health._Value);

        // Rows 700 and 800 are added straight to the database after startup, so their values only
        // show after the explicit Load calls.
        DBController.Instance.AddObject<DBParametrData>(new DBParametrData(700) { FloatValue = 40 });
        DBController.Instance.AddObject<DBParametrData>(new DBParametrData(800) { FloatValue = 30 });
        food.Load();
        health.Load();

        Assert.Equal(40f, food.Value, 3);
        Assert.Equal(30f, health._Value, 3);
    }
}
