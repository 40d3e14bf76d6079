/*
 * Checks that game data survives storage. Sprite flag combinations must round-trip through sprite
 * names. SQLite save rows with fractional values must read back unchanged while the current
 * culture uses a decimal comma. Each database test opens a fresh save through OpenSave, and Stored
 * runs every row through both an insert and an update before reading it back by OID. The last test
 * checks that a parameter read holds no lock on the save file, and that writes issued just after a
 * non-blocking commit are all kept.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Extentions;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

public class StoredFormsTests
{
    // EmptyBlockController saves its flags with SFHelper.SpriteFlagToString, and MapController and
    // EmptyBlockController read sprite names back with "...".StringToSpriteFlags(): every mix of
    // sides and corners with one revision must come back as it went out.
    [Fact]
    public void SpriteFlagsRoundTripThroughSpriteNames()
    {
        // Four revisions times 16 side masks times 16 corner masks gives 1024 cases.
        var revisions = new[] { SpriteFlags.Rev1, SpriteFlags.Rev2, SpriteFlags.Rev3, SpriteFlags.Rev4 };
        for (int sides = 0; sides < 16; sides++)
        {
            for (int corners = 0; corners < 16; corners++)
            {
                foreach (var rev in revisions)
                {
                    // Sides fill the low four bits and corners the next four, so corners = 3
                    // becomes 0x30; the revision flag is ORed on top.
                    var flags = (SpriteFlags)sides | (SpriteFlags)(corners << 4) | rev;
                    string name = SFHelper.SpriteFlagToString(flags);

                    Assert.StartsWith("d_", name);
                    Assert.Equal(flags, name.StringToSpriteFlags());
                }
            }
        }
        // A fixed name tests parsing on its own, so a format change made the same way on both
        // sides of the round trip still fails here.
        Assert.Equal(SpriteFlags.Left | SpriteFlags.Top | SpriteFlags.Angle2 | SpriteFlags.Rev3, "d_lt_2_3".StringToSpriteFlags());
    }

    // A fresh save opened as the game opens it (SQLiteController's connection is static).
    static SQLiteController OpenSave()
    {
        EngineHost.Reset();
        // A new directory per call means each test starts without an existing save file.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "stored-test-" + Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        SQLiteController sql = null;
        // sql is only assigned inside this callback, so Init runs within the loaded scene.
        EngineHost.LoadScene(() =>
        {
            sql = new GameObject("DB").AddComponent<SQLiteController>();
            sql.Init();
        });
        return sql;
    }

    // The row stored (an insert), changed and stored again (an update), then read back.
    static T Stored<T>(SQLiteController sql, T row, Action<T> change) where T : DBDataAbstract
    {
        sql.AddObject<T>(row);
        change(row);
        sql.AddObject<T>(row);
        // Single throws if the second AddObject inserted another row with the same OID instead of
        // updating it.
        return sql.GetObjects<T>().Single(r => r.OID == row.OID);
    }

    [Fact]
    public void RowsWithFractionsComeBackFromTheSaveUnderADecimalComma()
    {
        SQLiteController sql = OpenSave();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The invariant culture is cloned with only the separator changed, so 2.5 formats as "2,5"
        // and any float written or parsed through the current culture breaks.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Assert.Equal(2.5f, Stored(sql, new DBAchievementData { achievementGuid = "a", progress = 0.5f }, r => r.progress = 2.5f).progress);
            Assert.Equal(-3.5f, Stored(sql, new DBDataBox { PositionX = 1.5f, PositionY = -2.5f }, r => r.PositionY = -3.5f).PositionY);
            DBDataEnemy enemy = Stored(sql, new DBDataEnemy { PositionX = 1.5f, StartPositionY = -0.5f, FloatValue = 0.25f }, r => r.PositionX = 2.5f);
            Assert.Equal(new[] { 2.5f, -0.5f, 0.25f }, new[] { enemy.PositionX, enemy.StartPositionY, enemy.FloatValue });
            Assert.Equal(-4.5f, Stored(sql, new DBDataKey { PositionX = 1.5f, PositionY = -2.5f, Guid = "k" }, r => r.PositionY = -4.5f).PositionY);
            Assert.Equal(8.5f, Stored(sql, new DBDataTunnel { positionX = 7.5f, positionY = 1 }, r => r.positionX = 8.5f).positionX);
            Assert.Equal(-3.1f, Stored(sql, new DBParametrData(1000) { FloatValue = 0.5f }, r => r.FloatValue = -3.1f).FloatValue);
        }
        finally
        {
            // Restored so later tests in the same process see the original culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    // A parameter read leaves the save file free for another writer; commands given right after a
    // background commit started wait for it, rather than use the connection and transaction it ends.
    [Fact]
    public void AReadLeavesTheSaveFreeAndWritesAfterABackgroundCommitAreKept()
    {
        SQLiteController sql = OpenSave();
        sql.AddObject<DBParametrData>(new DBParametrData(200) { IntValue = 500 });
        Assert.Equal(500, sql.GetParamData(200).IntValue);
        // A separate connection to the same file; with the one-second timeout below, the update
        // fails if the earlier read still holds a lock.
        using (SqliteConnection other = new SqliteConnection("URI=file:" + Path.Combine(Application.persistentDataPath, SQLiteController.DB_NAME)))
        {
            other.Open();
            using (SqliteCommand cmd = other.CreateCommand())
            {
                cmd.CommandText = "UPDATE DBParametrData SET IntValue = 600 WHERE ParamID = 200";
                cmd.CommandTimeout = 1;
                Assert.Equal(1, cmd.ExecuteNonQuery());
            }
        }

        sql.BeginTransaction();
        for (int i = 0; i < 3000; i++)
            sql.AddObject<DBParametrData>(new DBParametrData(10000 + i));
        sql.CommitTransaction(false);
        for (int i = 0; i < 50; i++)
            sql.AddObject<DBParametrData>(new DBParametrData(20000 + i));

        // 3000 batched rows plus 50 later rows plus parameter 200 makes 3051; a smaller count
        // means writes after the commit were lost.
        Assert.Equal(3000 + 50 + 1, sql.GetObjects<DBParametrData>().Count());
        // 600 is the value written by the other connection, so the save must read the file's
        // current state.
        Assert.Equal(600, sql.GetParamData(200).IntValue);
    }
}
