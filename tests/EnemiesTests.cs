using System;
using System.Collections.Generic;
using System.IO;
using NorbeLor.EnemyObject.Idol;
using Spine.Unity;
using UnityEngine;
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

    // A map block of the pathfinding test, in column x and row (depth) row.
    static FilledBlockController Block(int x, int row, bool digable)
    {
        FilledBlockController block = new GameObject("Block").AddComponent<FilledBlockController>();
        block.CreateElement();
        block.IsDigable = digable;
        Map.Instance.SetBlockController(x, row, block);
        return block;
    }

    [Fact]
    public void TheRetreatsSearchEndsInAWholeDigableCellOrNoneAndAClearedCellIsReported()
    {
        EngineHost.Reset();
        CellPathfind pathfind = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("Map").AddComponent<Map>();
            new GameObject("MapController").AddComponent<MapController>().AllSprites = new Sprite[0];
            pathfind = new GameObject("Pathfind").AddComponent<CellPathfind>();
            // Rows 0 to 3 are empty, closed below by solid row 4; a digable cell in row 2 beside the
            // enemy, and one in row 6 behind the solid row.
            for (int x = 0; x < 52; x++)
                Block(x, 4, false);
            Block(3, 2, true);
            Block(10, 6, true);
        }, "EditorScene");
        pathfind.Init();

        // From the cell at x 2 in row 2 the enemy digs into the cell beside it, whole.
        List<Vector2> path = pathfind.GetPathToDigableBlock(new Vector2(2, -2), new Vector2(2, -2));
        Assert.Equal(new[] { new Vector2(2, 2), new Vector2(3, 2) }, path);

        // Clearing the digable cell is a change of the map; clearing an empty one is none.
        List<IVector2> changes = new List<IVector2>();
        CellPathfind.OnChangeMap = cell => changes.Add(cell);
        pathfind.SetEmpty(3, -2);
        pathfind.SetEmpty(2, -2);
        CellPathfind.OnChangeMap = null;
        Assert.Single(changes);
        Assert.Equal(new Vector2(3, 2), changes[0].GetVector2());

        // The nearest digable cell left lies behind the solid row: no route, and no path.
        Assert.Null(pathfind.GetPathToDigableBlock(new Vector2(2, -2), new Vector2(2, -2)));
    }

    [Fact]
    public void AShellEnemySeesTheWallBetweenItAndTheDogAndNotOneBehindIt()
    {
        EngineHost.Reset();
        ShellEnemyBehaviour shell = null;
        GameObject wall = null;
        PlayerController dog = null;
        EngineHost.LoadScene(() =>
        {
            dog = new GameObject("Dog").AddComponent<PlayerController>();
            shell = new GameObject("Shell").AddComponent<ShellEnemyBehaviour>();
            shell.transform.position = new Vector3(2, -3, 0);
            shell.Rigidbody2D = shell.gameObject.AddComponent<Rigidbody2D>();
            wall = new GameObject("Wall");
            wall.layer = LayerMask.NameToLayer("Map");
            wall.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            wall.transform.position = new Vector3(3.5f, -3, 0);
        });
        // Placed after its Awake, which may move it to the start with another test's database.
        dog.transform.position = new Vector3(5, -2.6f, 0);
        shell.Start();

        Assert.True(shell.CheckObtacle());
        wall.transform.position = new Vector3(0.5f, -3, 0);
        Assert.False(shell.CheckObtacle());
    }

    [Fact]
    public void AnEnemyDoneDiggingShowsTheHeadOfItsMood()
    {
        EngineHost.Reset();
        LineEnemyAnimator animator = null;
        SkeletonAnimation skeleton = null;
        EngineHost.LoadScene(() =>
        {
            GameObject enemy = new GameObject("Enemy");
            SkeletonDataAsset data = new SkeletonDataAsset { name = "Enemy" };
            data.GetSkeletonData(true).AddAnimation("Dig(Side)", 0.5f);
            skeleton = enemy.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = data;
            LineEnemyBehaviour behaviour = enemy.AddComponent<LineEnemyBehaviour>();
            animator = enemy.AddComponent<LineEnemyAnimator>();
            animator.behaviour = behaviour;
            animator.animation = skeleton;
            animator.wings = new GameObject("Wings");
            animator.audioSource = enemy.AddComponent<AudioSource>();
            behaviour.animator = animator;
        });
        EngineHost.Step(0.1f);

        animator.BecomeAgressive();
        animator.PlayDig(true);
        EngineHost.Run(0.7f, 0.1f);

        Assert.Equal("CrawlingHead2", skeleton.state.GetCurrent(1).Animation.Name);
    }

    [Fact]
    public void ThePoisonCloudIsOffFifteenSecondsAndOnFiveOverAndOver()
    {
        EngineHost.Reset();
        PoisonCloudIdol idol = null;
        EngineHost.LoadScene(() =>
        {
            idol = new GameObject("PoisonCloudIdol").AddComponent<PoisonCloudIdol>();
            idol.damageRegion = new GameObject("DamageRegion").AddComponent<TriggerHelper>();
            idol.textActive = new GameObject("Cloud");
        });

        // The idol's first shot (at 10 s) starts the cycle: on from 25 s to 30 s, then from 45 s.
        EngineHost.Run(27f, 0.1f);
        Assert.True(idol.textActive.activeSelf);
        EngineHost.Run(10f, 0.1f);
        Assert.False(idol.textActive.activeSelf);
        EngineHost.Run(10f, 0.1f);
        Assert.True(idol.textActive.activeSelf);
    }
}
