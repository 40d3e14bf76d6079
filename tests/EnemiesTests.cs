using System;
using System.IO;
using Xunit;

/// <summary>
/// Enemies and traps, each played through the start (the example) from a game whose intro comic is
/// over, the enemy or the dog put in place in the save before a resume.
/// </summary>
public class EnemiesTests
{
    static double Health(string save)
    {
        return Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 800"));
    }

    // Plain filled ground in the cells of columns x0..x1, rows 0..row: nothing in them, no stone to fall.
    static void PlainGround(string save, int x0, int x1, int row)
    {
        string cells = " WHERE PositionX BETWEEN " + x0 + " AND " + x1;
        StartTests.Write(save, "DELETE FROM DBDataStone" + cells + " AND PositionY BETWEEN 0 AND " + row);
        StartTests.Write(save, "DELETE FROM DBDataItem" + cells + " AND PositionY BETWEEN " + (-row - 1) + " AND 0");
        StartTests.Write(save, "DELETE FROM DBDataBox" + cells + " AND PositionY BETWEEN " + (-row - 1) + " AND 0");
        StartTests.Write(save, "DELETE FROM DBDataEnemy" + cells + " AND PositionY BETWEEN " + (-row - 1) + " AND 0");
    }

    [Fact]
    public void AnEnemyDugOutOfItsBlockChasesTheDogAndBitesForItsDamage()
    {
        // The dog digs down to row 3; the block to its right holds a sleeping enemy.
        string save = StartTests.NewGame("wait 1\nswipe down\nwait 1\nquit\n");
        Assert.InRange(Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")), -3.2, -3);
        PlainGround(save, 24, 31, 3);
        StartTests.Write(save, "UPDATE DBDataUBlock SET BlockType = 1, IsDigable = 1 WHERE PositionX BETWEEN 26 AND 31 AND PositionY = -3");
        StartTests.Write(save, "INSERT INTO DBDataEnemy (Level, PositionX, PositionY, State, StartPositionX, StartPositionY, FloatValue, Type) VALUES (0, 26, -3, 0, 0, 0, 0, 3)");

        // Digging right wakes it; it follows the dog, which digs on, and bites once.
        StartTests.Play(save, "wait 1\nswipe right\nwait 4.5\nquit\n");

        Assert.Equal(0L, StartTests.Count(save, "DBDataEnemy WHERE Type = 3 AND PositionX = 26 AND PositionY = -3"));
        Assert.Equal(1L, StartTests.Count(save, "DBDataEnemy WHERE Type = 2"));
        // 10 for the bite; health comes back at 1 a second underground.
        Assert.InRange(Health(save), 90, 91);
    }

    [Fact]
    public void AnIdolsArrowHitsTheDogInItsRowAndPoisonsIt()
    {
        // The dog stands in the arrows' row (3) beside the idol at x 50, its own cell dug.
        string save = StartTests.NewGame();
        PlainGround(save, 48, 50, 4);
        StartTests.Write(save, "UPDATE DBDataUBlock SET BlockType = 0, IsDigable = 0 WHERE PositionX = 49 AND PositionY = -3");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 49 WHERE ParamID = 900");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = -3.1 WHERE ParamID = 1000");

        // The idol shoots 10 s after the start.
        StartTests.Play(save, "wait 11.3\nquit\n");

        // 5 for the arrow and 2 a second of its poison (at the hit and a second later); health comes
        // back at 1 a second.
        Assert.InRange(Health(save), 91, 92.5);
    }
}
