/*
 * Spawns and tracks stones, and registers itself as the StonesController singleton from its
 * constructor. Start lays three fixed rows of sprite blocks under the map. Round stones sit either
 * in a map block or free at a position, while square stones sit only in blocks, and each spawned
 * behaviour joins one of two lists that Save walks and that callers shrink through the Remove
 * methods. LoadIfPossible rebuilds stones from stored DBDataStone records, and the
 * ISaveObjectOnPause methods NewSave and Load forward to Save and LoadIfPossible.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class StonesController : Singleton<StonesController>, ISaveObjectOnPause
{
    public Sprite[] RoundStones;
    public Sprite[] SquareStones;
    public Sprite[] BuildingsStones;
    public Sprite[] DecorationForBlock;

    public GameObject RoundStone;
    public GameObject SquareStone;

    public GameObject RoundOU; // Обьект под который нужно группировать
    public GameObject SquareOU;

    public GameObject SquareStoneUnderMap;
    public Sprite[] SquareStoneUnderMapSprites;

    public GameObject stoneParts;

    /// <summary>
    /// Sprite indexes per column for the three under-map rows, top row first; each array needs at
    /// least MAP_WIDTH entries, each a valid index into SquareStoneUnderMapSprites.
    /// </summary>
    public int[] stonesUnderGroundOne;
    public int[] stonesUnderGroundTwo;
    public int[] stonesUnderGroundThird;

    /// <summary>
    /// Live lists of spawned stones; the getters below return these same lists, not copies, so
    /// callers share them.
    /// </summary>
    private readonly List<DropStoneBehaviour> CircleStonesList = new List<DropStoneBehaviour>();
    private readonly List<SquareStoneBehaviour> SquareStonesList = new List<SquareStoneBehaviour>();

    public StonesController()
    {
        Instance = this;
    }

    public List<DropStoneBehaviour> GetCircleStonesList()
    {
        return CircleStonesList;
    }

    public List<SquareStoneBehaviour> GetSquareStonesList()
    {
        return SquareStonesList;
    }

    public void CreateStoneParts(Vector3 pos)
    {
        var clone = Instantiate(stoneParts);
        // Random.Range with ints excludes the upper bound, so the debris turns a whole number of
        // degrees from 0 to 359.
        clone.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
        clone.SetActive(true);
        clone.transform.position = pos;
    }

    public void RemoveSquareStone(SquareStoneBehaviour square)
    {
        SquareStonesList.Remove(square);
    }

    public void RemoveRoundStone(DropStoneBehaviour stone)
    {
        CircleStonesList.Remove(stone);
    }

    private void Start()
    {
        SpawnUnderMap();
    }

    /// <summary> Организация блоков под уровнем карты </summary>
    private void SpawnUnderMap()
    {
        for (var i = 0; i < 3; i++)
        {
            int[] array = null;
            switch (i)
            {
                case 0:
                    array = stonesUnderGroundOne;
                    break;
                case 1:
                    array = stonesUnderGroundTwo;
                    break;
                case 2:
                    array = stonesUnderGroundThird;
                    break;
            }
            for (var k = 0; k < MapController.MAP_WIDTH; k++)
            {
                var square = Instantiate(SquareStoneUnderMap);
                square.GetComponent<SpriteRenderer>().sprite = SquareStoneUnderMapSprites[array[k]];
                // Row i sits at y = -i - MAP_HEIGTH, one unit per row: with a height of 10 the
                // rows land at -10, -11 and -12, with columns at x 0 to MAP_WIDTH - 1.
                square.transform.position = new Vector3(k, -i - MapController.MAP_HEIGTH);
            }
        }
    }

    public void LoadIfPossible()
    {
        if(!DBController.Instance.GetObjectsAny<DBDataStone>())
        {
            return;
        }

        IEnumerable<DBDataStone> stones = DBController.Instance.GetObjects<DBDataStone>();

        foreach(var stone in stones)
        {
            // Records without Circle become square stones in the block at the truncated position,
            // so 3.7, 2.2 maps to block 3, 2.
            bool circle = stone.Circle;
            if(circle == false)
            {
                BlockController blockController = Singleton<MapController>.Instance.getBC((int)stone.PositionX, (int)stone.PositionY);

                if(blockController != null)
                {
                    // The as cast yields null for a block that is not a FilledBlockController, and
                    // SpawnStone then spawns nothing.
                    SpawnStone(blockController as FilledBlockController,
                        false,
                        stone.IsAdmin,
                        stone);
                }
            }
            else if(circle == true)
            {
                // A negative y means a free round stone, placed at the exact stored position with
                // its stored sprite and tied to no block.
                if(stone.PositionY < 0)
                {
                    SpawnCircleStoneFree(stone.PositionX, stone.PositionY, stone, stone.Sprite);
                }
                else
                {
                    BlockController blockController = Singleton<MapController>.Instance.getBC((int)stone.PositionX, (int)stone.PositionY);

                    if(blockController != null)
                    {
                        // Block-bound round stones ignore the stored sprite and get a random one;
                        // the block is then passed to MapController.StoneCheckAndDrop with false.
                        SpawnStone(blockController as FilledBlockController, true, false, stone);
                        Singleton<MapController>.Instance.StoneCheckAndDrop(blockController, false);
                    }
                }
            }
        }
    }

    public void Save(bool full)
    {
        var counter = CircleStonesList.Count + SquareStonesList.Count;
        counter = 0;
        // Round stones are saved on every call, with the full flag passed on; square stones are
        // saved only when full is true.
        foreach (DropStoneBehaviour behaviour in CircleStonesList)
        {
            behaviour.Save(full);
            counter++;
        }
        if(full)
            foreach (var behav in SquareStonesList)
            {
                behav.Save();
                counter++;
            }
    }

    /// <summary> Метод, который возвращает список блоков на) </summary>
    /// <param name="startY"> Начальный y </param>
    /// <param name="endY"> Конечный y </param>
    /// <param name="percentage"> Процент </param> 
    /// <returns> Возвращается итератор с обьектом, на котором можно заспаунить камень </returns>
    private IEnumerable<FilledBlockController> GetSpawnAbleBlocks(int startY, int endY, float percentage)
    {
        int count;

        // Percentage is read three ways: between 0 and 1 it is a share of MAP_WIDTH times the row
        // count, above 1 it is an absolute count truncated, and exactly 0, exactly 1 or below 0
        // means no limit. With width 20, rows 5 to 10 and 0.1, that is 20 * 5 * 0.1 = 10 blocks.
        if (percentage < 1 && percentage > 0) {
            count = (int)((MapController.MAP_WIDTH * (endY - startY)) * percentage);
        } else if (percentage > 1) {
            count = (int)percentage;
        } else {
            count = int.MaxValue;
        }

        // Rows are negated because the map extends below y 0; only blocks that are diggable and
        // hold no item qualify.
        var listToShake = Singleton<Map>.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(),
                delegate(BlockController b) { return b.IsDigable && !b.IsContainItem; });

        // Only the first count slots are shuffled, and exactly those are copied below; a count
        // above the list size takes every block.
        Shaker.Shake(listToShake, count);

        List<FilledBlockController> toAddList = new List<FilledBlockController>();

        for (int i = 0; i < count && i < listToShake.Count; ++i)
            toAddList.Add(listToShake[i]);

        return toAddList;
    }

    public void SpawnCircleStoneFree(float x, float y, DBDataStone stoneData, string spriteName = null)
    {
        GameObject newStone = Instantiate(RoundStone);
        newStone.name = RoundStone.name + "_x" + x + "_y" + y;

        newStone.transform.position = new Vector2(x, y);
        newStone.SetActive(true);

        var rsb = newStone.GetComponent<DropStoneBehaviour>();

        // With no sprite name a random round sprite is used; otherwise
        // MapController.GetCachedSprite supplies the sprite by name.
        if (string.IsNullOrEmpty(spriteName))
        {
            rsb.RendererGameObject.sprite = RoundStones[UnityEngine.Random.Range(0, RoundStones.Length)];
        }
        else
        {
            rsb.RendererGameObject.sprite = MapController.GetCachedSprite(spriteName);
        }

        rsb.data = stoneData;

        CircleStonesList.Add(rsb);

        // Free stones start in the drop state, while SpawnStone sets block stones to the undrop
        // state.
        rsb.SetToDropState();
        newStone.transform.parent = RoundOU.transform; //Родитель под которого рандомный камушек
    }

    /// <summary> Спавн камня, который здорого в pos и с нужным типом камня! </summary>
    /// <param name="blockController"> Позиция на которой всавать будет камень </param>  
    /// <param name="isRound"> тип камня, круглый или закругленный, если true - то круглый </param>
    public void SpawnStone(FilledBlockController blockController, bool isRound, bool isAdmin, DBDataStone stoneData)
    {
        if (blockController == null) return;

        GameObject newStone = Instantiate(isRound ? RoundStone : SquareStone);
        newStone.name = (isRound ? RoundStone : SquareStone).name + "_x" + blockController.Position.x + "_y" + blockController.Position.y;

        newStone.transform.position = blockController.Position;
        newStone.SetActive(true);

        // The block records the stone and is made undiggable, which also takes it out of the
        // GetSpawnAbleBlocks filter.
        blockController.ContainObject = newStone;
        // isAdmin only matters for square stones. A round stone is always Stone.
        blockController.ContainType = isRound ? ContainObjectType.Stone : isAdmin ? ContainObjectType.AdminStone : ContainObjectType.Stone;
        blockController.IsDigable = false;

        if (isRound)
        {
            var rsb = newStone.GetComponent<DropStoneBehaviour>();
            rsb.RendererGameObject.sprite = RoundStones[UnityEngine.Random.Range(0, RoundStones.Length)];
            rsb.SetToUndropState();

            CircleStonesList.Add(rsb);
            rsb.data = stoneData;
        }
        else if (isAdmin)
        {
            var ssb = newStone.GetComponent<SquareStoneBehaviour>();
            ssb.Sprite.sprite = BuildingsStones[UnityEngine.Random.Range(0, BuildingsStones.Length)];
            SquareStonesList.Add(ssb);
            ssb.isAdmin = true;
            ssb.data = stoneData;
        }
        else
        {
            var ssb = newStone.GetComponent<SquareStoneBehaviour>();
            ssb.Sprite.sprite = SquareStones[UnityEngine.Random.Range(0, SquareStones.Length)];
            SquareStonesList.Add(ssb);
            ssb.data = stoneData;
        }

        if (!isRound)
        {
            // Range(1, 4) yields 1 to 3, so square stones always turn 90, 180 or 270 degrees,
            // never 0.
            var randomRotation = UnityEngine.Random.Range(1, 4);
            newStone.transform.Rotate(0, 0, randomRotation * 90);
        }

        if (isRound)
        {
            // Round stones also decorate their block with a random DecorationForBlock sprite
            // through SetStones.
            blockController.SetStones(DecorationForBlock[UnityEngine.Random.Range(0, DecorationForBlock.Length - 1)]);
        }

        if (isRound)
        {
            newStone.transform.parent = RoundOU.transform; //Родитель под которого надо передать Круглый или Квадратный 
        }
        else
        {
            newStone.transform.parent = SquareOU.transform; //Родитель под которого надо передать Круглый или Квадратный 
        }
    }

    #region New Save

    /// <summary>
    /// A partial save: Save(false) writes round stones only.
    /// </summary>
    public void NewSave()
    {
        Save(false);
    }

    public void Load()
    {
        LoadIfPossible();
    }
    #endregion

    [Serializable]
    public enum StoneType
    {
        Round, Square
    }
 }
