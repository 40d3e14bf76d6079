/*
 * Builds and maintains the grid of ground blocks for a dig map. On scene start it either restores
 * every block from the database (LoadMap) or generates a fresh map one row at a time
 * (GenerateMap). Generation then places stones, chests, keys, boxes, items, enemies and three
 * dinosaur sprite areas inside each layer's depth band, and saves the whole grid. During play,
 * DigBlock and ExplodeZone turn filled cells into empty ones, refresh neighbour sprites from
 * adjacency flags, make stones above fall, queue changed cells for saving and check whether a
 * dinosaur area is fully dug. Grid rows count down from 0 as positive numbers while world
 * positions use negative y, and getIndex and getBC(x, y, valid) convert between the two. The
 * per-layer counters, afterTemplateBlockedCells and generationInfo are created by GenerateMap and
 * must exist before any Draw* method runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorbeLor.Tunnel;
using Extentions;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Роль мапконтроллера:
/// - заполняет карту блоками для каждой координаты с учетом слоев: фон, камни, предметы, трава, углы.
/// - загружает уже созданные блоки из базы или генерирует карту заново.
/// - обрабатывает копание и взрывы блоков.
/// </summary>

public class MapController : Singleton<MapController>
{
    public Sprite[] LevelSprites;
    public Sprite[] LevelBorder1Sprites;
    public Sprite[] LevelBorder2Sprites;
    public Sprite[] DirtLightSprites;
    public Sprite[] DirtDarkSprites;
    public Sprite[] TLSprites;
    public Sprite[] BLSprites;
    public Sprite[] TRSprites;
    public Sprite[] BRSprites;
    [Tooltip("Тени (упорядоченно)")] public Sprite[] TopShadowSprites;
    [Tooltip("Кусоки травы (упорядоченно)")] public Sprite[] TopGrassSprites;
    /// <summary>
    /// Dinosaur sprites are stored row by row; the sprite for a cell is at index (row offset *
    /// width + column offset), with Length counting rows of depth and Width counting columns.
    /// </summary>
    public Sprite[] Dino1;
    public int Dino1Length;
    public int Dino1Width;
    public Sprite[] Dino2;
    public int Dino2Length;
    public int Dino2Width;
    public Sprite[] Dino3;
    public int Dino3Length;
    public int Dino3Width;
    //updated when map generated
    private Vector2 dino1Position;
    private Vector2 dino2Position;
    private Vector2 dino3Position;
    /// <summary>
    /// Database parameter records for the three dinosaurs: each holds the top-left grid cell of its
    /// area, and its BoolValue is set once that area has been fully dug out.
    /// </summary>
    private DBParametrData dino1;
    private DBParametrData dino2;
    private DBParametrData dino3;
    /// <summary>
    /// Set by CheckFullDinoDig when a dug flag changes; SaveDino writes the three records only
    /// while this is true and then clears it.
    /// </summary>
    private bool saveDino;

    public int[] stonesUnderBuildings;

    /// <summary>
    /// DigBlock applies these cutoff materials to the dug block according to the dig direction;
    /// each grass variant is passed as the second material for the same direction.
    /// </summary>
    public Material DownCutoff;
    public Material RightCutoff;
    public Material LeftCutoff;

    public Material RightSideUp;
    public Material RightSideDown;
    
    public Material LeftSideUp;
    public Material LeftSideDown;

    public Material TopSideRight;
    public Material TopSideLeft;

    public Material BottomSideRight;
    public Material BottomSideLeft;

    public Material GrassDownCutoff;
    public Material GrassRightCutoff;
    public Material GrassLeftCutoff;

    /// <summary>
    /// DigBlock instantiates this prefab as the moving copy of a block dug by the dog; the enemy
    /// prefab below is used when the dig does not come from the dog.
    /// </summary>
    public GameObject BlockMoveSample;
    public GameObject BlockMoveEnemySample;
    /// <summary>
    /// Dust effect instances are pooled in dropDustAnimationsList and reused once they become
    /// inactive.
    /// </summary>
    public GameObject DropDust;
    public GameObject BombExplode;
    /// <summary>
    /// Every empty block created by SetEmptyBlock is parented under this object.
    /// </summary>
    public GameObject ParentInHierarchy;
    /// <summary>
    /// GenerateBordersForLayers draws Random.Range(0, 5), giving five equal outcomes: entries 0 and
    /// 1 each get two of them (2/5 chance) and entry 2 gets the last one (1/5).
    /// </summary>
    public Sprite[] borders;

    /// <summary>
    /// Sprites whose names start with "d_" are parsed into SpriteFlags keys for empty-block shapes,
    /// and all of these sprites also go into the static name cache.
    /// </summary>
    public Sprite[] AllSprites;

    /// <summary>
    /// Columns run 0..51 and grid rows 0..89; an extra row at y == MAP_HEIGTH holds the bottom
    /// border stones, and columns 0 and 51 are the side borders.
    /// </summary>
    public const int MAP_WIDTH = 52;
    public const int MAP_HEIGTH = 90;
    public const int MAP_OVERHEAD = 0;
    private const float WATER_CHANCE = 0.01f;
    	 	 	
    /// <summary>
    /// Maps a combination of neighbour flags plus one Rev variant to an empty-block sprite. Awake
    /// fills it with Add, which throws on a duplicate key, so no two "d_" names may parse to the
    /// same flags.
    /// </summary>
    private SortedDictionary<SpriteFlags, Sprite> EmptyBlockSprites = new SortedDictionary<SpriteFlags, Sprite>();

    /// <summary>
    /// Offsets are in world space, where +y is one row shallower. DigBlockC looks up direction |
    /// Direction.Up, so each diagonal key must equal the bitwise OR of its two parts.
    /// Direction.Undefined has no entry.
    /// </summary>
    private Dictionary<Direction, Vector2> directionVectors = new Dictionary<Direction, Vector2>
    {
        {Direction.Left, -Vector2.right},
        {Direction.Up, Vector2.up},
        {Direction.Right, Vector2.right},
        {Direction.Down, -Vector2.up},
        {Direction.DownLeft, -Vector2.right - Vector2.up},
        {Direction.DownRight, Vector2.right - Vector2.up},
        {Direction.UpLeft, -Vector2.right + Vector2.up},
        {Direction.UpRight, Vector2.right + Vector2.up}
    };

    /// <summary>
    /// Tints passed with stone sprites; the row's depth compared with the LEVEL*_HEIGHT band starts
    /// picks which one is used.
    /// </summary>
    public Color level1Color = new Color(215 / 255f, 163 / 255f, 107 / 255f, 1);
    public Color level2Color = new Color(190 / 255f, 136 / 255f, 85 / 255f, 1);
    public Color level3Color = new Color(149 / 255f, 99 / 255f, 51 / 255f, 1);
    public Color level4Color = new Color(149 / 255f, 99 / 255f, 51 / 255f, 1);
    public Color undergroundBGColor = new Color(46 / 255f, 26 / 255f, 13 / 255f, 1);

    /// <summary>
    /// Ordered from the surface down, with startDepth and endDepth as inclusive grid rows. LoadMap
    /// and GenerateDino map a row to a layer as row / 5, so those lookups depend on every layer
    /// being five rows tall and listed in order.
    /// </summary>
    public GroundLayer[] layers;

    public GenerateTemplate[] templates;

    public ChestBehaviour testChest;
    public StonesController stoneController;
    public ItemBehaviour testItem;

    private List<GenerateTemplate> templatesList;

    private bool mapGenerated;

    /// <summary>
    /// One flag per column for each layer. A true column is taken by a chest template or a dinosaur
    /// area and is skipped when later templates, dinosaurs and shell enemies are placed. Columns 0
    /// and 51 start as taken.
    /// </summary>
    private Dictionary<GroundLayer, bool[]> afterTemplateBlockedCells = new Dictionary<GroundLayer, bool[]>();

    /// <summary>
    /// Flipped before each chest template, so successive chests alternate between the left and
    /// right halves around column 26.
    /// </summary>
    private bool templateWillBeleft = true;

    public MapController()
    {
        // The singleton instance is also assigned in Awake and cleared in OnDestroy and
        // OnApplicationQuit.
        Instance = this;
    }

    public int LEVEL1_HEIGHT
    {
        // These band starts come from fixed layer indices 3, 7 and 12, so layers must hold at
        // least 13 entries.
        get { return layers[3].startDepth; }
    }

    public int LEVEL2_HEIGHT
    {
        get { return layers[7].startDepth; }
    }

    public int LEVEL3_HEIGHT
    {
        get { return layers[12].startDepth; }
    }

    /// <summary>
    /// Walks every template cell, places what its designation asks for at column x + i and grid row
    /// y + j, and counts each placement in the per-layer used* counters so DrawAllForLayer can
    /// subtract them from the layer quotas. Boxes and cleared cells take world y (the negated row);
    /// the other draw calls take grid rows.
    /// </summary>
    public void DrawGenerateTemplate(GenerateTemplate template, int x, int y, GroundLayer layer)
    {
        for (int i = 0; i < template.SizeX; i++)
        {
            for (int j = 0; j < template.SizeY; j++)
            {
                switch (template.GetTileValue(i, j))
                {
                    case GenerateTemplateDesignations.I:
                        // Each item cell takes one unit from the layer's item pool, which shrinks
                        // the pool that DrawAllItemForLayer draws from later.
                        DrawItem(GetRandomItemForLayer(layer, true).item.gameObject, x + i, y + j);
                        usedItems[layer]++;
                        break;
                    case GenerateTemplateDesignations.C:
                        DrawChest(GetChestForLayer(layer), x + i, y + j);
                        usedChests[layer]++;
                        break;
                    case GenerateTemplateDesignations.B:
                        DrawBox(x + i, -(j + y), null);
                        usedBox[layer]++;
                        break;
                    case GenerateTemplateDesignations.K:
                        DrawKey(GetKeyForLayer(layer), x + i, y + j);
                        usedKeys[layer]++;
                        break;
                    case GenerateTemplateDesignations.E:
                        // ExplodeZone with range 0 clears only this single cell, with no
                        // animation, no sound and no database record, flagged as coming from
                        // generation.
                        ExplodeZone(0, new Vector2(x + i, -(y + j)), false, false, null, false, false, false, true);
                        break;
                    case GenerateTemplateDesignations.Bl:
                        // A plain stone counts toward StonesCount and a circle stone counts toward
                        // BlocksCount; these are the two quotas that DrawAllForLayer later tops
                        // up.
                        DrawStone(x + i, y + j, false);
                        usedStones[layer]++;
                        break;
                    case GenerateTemplateDesignations.S:
                        DrawStone(x + i, y + j, true);
                        usedBlocks[layer]++;
                        break;
                    // G leaves the ground cell untouched.
                    case GenerateTemplateDesignations.G:
                        break;
                    case GenerateTemplateDesignations.AB: //admin block
                        DrawStone(x + i, y + j, false, true);
                        break;
                    case GenerateTemplateDesignations.L:
                        ExplodeZone(0, new Vector2(x + i, -(y + j)), false, false, null, false, false, false, true);
                        // The cell is cleared and its world position is buffered as a point of an
                        // enemy line.
                        EnemiesController.Instance.SaveToBufferLineInfo(new Vector2(x + i, -(y + j)));
                        break;
                    default:
                        // A designation not listed here stops generation with an exception.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        // The flush comes after every cell so all line points buffered by this template are handed
        // over together.
        EnemiesController.Instance.LinesBufferFlush();
    }

    private void DrawKey(KeyBehaviour key, int x, int y)
    {
        // Takes a grid row: the key gets the world y (-y), while the block lookup uses the grid
        // row.
        Singleton<ChestController>.Instance.SpawnKey(key.ItemGUIDString, x, -y,
            (FilledBlockController) Singleton<Map>.Instance.GetBlockController(x, y), new DBDataKey()
            );
    }

    private ChestBehaviour GetChestForLayer(GroundLayer layer)
    {
        return layer.chest;
    }

    private KeyBehaviour GetKeyForLayer(GroundLayer layer)
    {
        return layer.keyGround;
    }

    public void DrawStone(int x, int y, bool isCircle, bool isAdmin = false)
    {
        // The block at column x and grid row y must be a FilledBlockController, or the cast
        // throws.
        stoneController.SpawnStone(((FilledBlockController)Singleton<Map>.Instance.GetBlockController(x, y)), isCircle, isAdmin, new DBDataStone
        {
            Circle = isCircle,
            level = LevelController.currentLevel
        });
    }

    private void DrawStone(FilledBlockController block, bool isCircle)
    {
        // Puts a stone into a block that has already been chosen, and records its shape and the
        // current level in the stone's save data.
        stoneController.SpawnStone(block, !isCircle, false, new DBDataStone
        {
            Circle = isCircle, level = LevelController.currentLevel
        });
    }

    public void DrawItem(GameObject item, int x, int y)
    {
        // The target is looked up by column and grid row and must be a filled block.
        Singleton<ItemsController>.Instance.SpawnItem(((FilledBlockController)Singleton<Map>.Instance.GetBlockController(x, y)), item);
    }

    public void DrawItem(GameObject item, FilledBlockController block)
    {
        Singleton<ItemsController>.Instance.SpawnItem(block, item); 
    }

    public void DrawChest(ChestBehaviour chest, int x, int y)
    {

        Singleton<ChestController>.Instance.SpawnChest((FilledBlockController)Singleton<Map>.Instance.GetBlockController(x, y),
            chest, new DBDataBox
            {
                 Guid = chest.ItemGUIDString
            }, true);
    }

    public void DrawBox(int x, int y, string keyInside)
    {
        // Needs generationInfo, which exists only while GenerateMap runs and is set to null at its
        // end. Its y is a world coordinate, unlike DrawStone and DrawItem.
        BoxTypes type = generationInfo.GetRandomAvailableBoxType();
        Singleton<ChestController>.Instance.SpawnBox(x, y, keyInside, new DBDataBox
        {
            type = type,
            inGround = true
        });
    }
    
    private void DrawTemplatesForLayer(GroundLayer layer)
    {
        
    }
    
    /// <summary>
    /// Adds up the layer's item quotas and takes one list of spawnable blocks. A single running
    /// index i2 then hands consecutive blocks to items, then crystals, then roll balls, so no two
    /// of them share a block. The list must hold at least items + crystals + roll balls entries.
    /// Enemies then use a second list that starts further down.
    /// </summary>
    private void DrawAllItemForLayer(GroundLayer layer)
    {
        int count = 0;
        for (int i = 0; i < layerItems[layer].Count; i++)
        {
            count += layerItems[layer][i].count;
        }
        List<FilledBlockController> blocks =
            Singleton<ItemsController>.Instance.GetSpawnAbleBlocks(
                layer.startDepth == 0 ? 1 : layer.startDepth, layer.endDepth, 1f);
        int i2 = 0;
        for (; i2 < count; i2++)
        {
            FilledBlockController bc = blocks[i2];
            ItemCountEntry entry = GetRandomItemForLayer(layer, true);
            DrawItem(entry.item.gameObject, bc);
        }
        // count now marks the end index: with 6 items and 2 crystals, crystals use blocks[6] and
        // blocks[7].
        count = layer.crystalsCount + i2;
        for (; i2 < count; i2++)
        {
            FilledBlockController bc = blocks[i2];
            Singleton<ItemsController>.Instance.SpawnCrystal(bc);
        }
        count = layer.rollBallsCount + i2;
        for (; i2 < count; i2++)
        {
            FilledBlockController bc = blocks[i2];
            Singleton<ItemsController>.Instance.SpawnRollBall(bc);
        }
        blocks = Singleton<ItemsController>.Instance.GetSpawnAbleBlocks(layer.startDepth == 0 ? 3 : layer.startDepth, 
            layer.endDepth, 1f); //не надо размещать на 1 и 2 ИЗ-ЗА ЗАНЯТЫХ ПРОХОДОВ
        var blocksAdmin = Singleton<ItemsController>.Instance.GetSpawnAbleBlocksWithAdminOnBottom(layer.startDepth == 0 ? 3 : layer.startDepth,
            layer.endDepth, 1f).ToList();
        count = layer.ShellEnemyCount;
        // Shell enemies need a filled block with a free block under it. Each one places an admin
        // stone in that cell below (world y - 1), so that cell is removed from the candidates.
        for (i2 = 0; i2 < count; i2++)
        {
            // When no admin-capable candidate is left, the remaining shell enemies are not placed.
            if (!blocksAdmin.Any())
                break;
            FilledBlockController bc = blocksAdmin[0];
            blocksAdmin.Remove(bc);
            // Candidates in columns taken by a template or a dinosaur are dropped, and i2-- keeps
            // the number of enemies still to place unchanged.
            if (afterTemplateBlockedCells[layer][(int)bc.Position.x])
            {
                i2--;
                continue;
            }
            FilledBlockController upBc = null;
            try
            {
                upBc = (FilledBlockController)getBC((int) bc.Position.x, (int) bc.Position.y - 1, false);
                if (blocksAdmin.Contains(upBc))
                    blocksAdmin.Remove(upBc);
            }
            catch (Exception) //если блок не установлен - пропускаем спавн
            {
                continue;
            }
            // The enemy is spawned asleep and is not written to the database at this point.
            EnemiesController.Instance.SpawnShellEnemy(bc.Position, bc.Position - new Vector2(0, 0.444f), EnemyState.Sleep, new DBDataEnemy
            {
                Type = EnemiesTypes.SHELL
            }, false);
            Singleton<StonesController>.Instance.SpawnStone(upBc, false, true, new DBDataStone
            {
                Circle = false, IsAdmin = true, level = LevelController.currentLevel
            });
        }
        // i2 is now the number of shell enemies placed, so in-cell enemies start at that index in
        // the second list. For example, with 2 shells and 3 in-cell enemies they take blocks[2] to
        // blocks[4].
        count = layer.IncellEnemyCount + i2;
        for (; i2 < count; i2++)
        {
            FilledBlockController bc = blocks[i2];
            EnemiesController.Instance.RegisterMonsterInCell(new DBDataEnemy
            {
                Type = EnemiesTypes.INCELLDIACTIVE,
                PositionX = bc.Position.x,
                PositionY = bc.Position.y
            });
        }
    }
    
    private void DrawAllForLayer(GroundLayer layer, bool keyInsideBox)
    {
        // A quota minus what templates already placed gives the remaining count; a zero or
        // negative value skips the loop. Stones and circle stones take consecutive blocks from one
        // list.
        int count = layer.StonesCount - usedStones[layer];
        List<FilledBlockController> blocks = Singleton<ItemsController>.Instance.GetSpawnAbleBlocks( layer.startDepth == 0 ? 1 : 
            layer.startDepth, layer.endDepth, 1f);
        int i = 0;
        for (; i < count; i++)
        {
            DrawStone(blocks[i], false);
        }
        // Example: StonesCount 5, usedStones 2, BlocksCount 4, usedBlocks 1. Plain stones take
        // blocks 0..2, circle stones take blocks 3..5, and i ends at 6.
        if (layer.BlocksCount - usedBlocks[layer] > 0)
        {
            count += layer.BlocksCount - usedBlocks[layer];
            for (; i < count; i++)
            {
                DrawStone(blocks[i], true);
            }
        }
        if (layer.keyGround != null)
        {
            // Continuing the example, the key goes to blocks[7] and the scroll to blocks[8], so
            // one block after the last stone stays unused.
            FilledBlockController cell = blocks[i + 1];
            DrawKey(layer.keyGround, (int)cell.Position.x, -(int)cell.Position.y);
        }
        if (layer.scroll != null)
        {
            Singleton<ItemsController>.Instance.SpawnUseableItemsInBlock(layer.scroll, blocks[i + 2]);
        }
        i = 0;
        count = layer.BoxCount - usedBox[layer];
        // Boxes use a fresh list that excludes blocks with an admin stone below them, and start
        // again from index 0.
        blocks = Singleton<ItemsController>.Instance.GetSpawnAbleBlocksWithoutAdminOnBottom(layer.startDepth == 0 ? 1 : layer.startDepth, layer.endDepth, 1f);
        if (keyInsideBox)
        {
            // Random.Range over ints excludes its maximum, so keyIndex is one of the box indices
            // 0..count-1. With count 0 no box is drawn, so the box key is not placed.
            int keyIndex = Random.Range(i, count);
            for (; i < count; i++)
            {
                // DrawBox receives the block's world position, so y is passed as stored, not
                // negated.
                DrawBox((int) blocks[i].Position.x, (int) blocks[i].Position.y, i == keyIndex ? layer.keyBox.ItemGUIDString : null);
            }
        }
        else
        {
            for (; i < count; i++)
            {
                DrawBox((int) blocks[i].Position.x, (int) blocks[i].Position.y, null);
            }
        }
    }

    /// <summary>
    /// Runs only when templates have not already placed a chest in this layer and the layer has a
    /// chest. It picks a random start row for the chest template inside the layer, then picks a
    /// start column from the free column runs on the side chosen this time.
    /// </summary>
    private void DrawChestsAndKeys(GroundLayer layer)
    {
        if (usedChests[layer] == 0 && layer.chest != null)
        {
            GenerateTemplate template = layer.chestTemplate;
            // The row range keeps the template at least one row below startDepth and one row above
            // endDepth.
            int startY = Random.Range(layer.startDepth + 1, layer.endDepth - template.SizeY - 1);
            if (layer.startDepth == 85)
                startY = 78; //вторая лаба чуть выше для положительного выбора сундука
            templateWillBeleft = !templateWillBeleft;
            bool[] blockedX = afterTemplateBlockedCells[layer];
            int curFirstFalse = 0;
            List<int> goodCells = new List<int>();
            for (int i = 0; i < blockedX.Length; i++)
            {
                // A column counts toward a run only when it is free and the template placed from
                // it stays in the chosen half. For width 4, left starts are 1..18, since i + 4 <
                // 26; right runs begin at column 31, since i - 4 > 26.
                if (!blockedX[i])
                    if (templateWillBeleft && i + template.SizeX < 26 ||
                        !templateWillBeleft && i - template.SizeX > 26)
                        curFirstFalse++;
                    else
                        curFirstFalse = 0;
                else
                    curFirstFalse = 0;
                // Once a run reaches the template width, its first column (i - SizeX + 1) becomes
                // a candidate start.
                if (curFirstFalse >= template.SizeX)
                    goodCells.Add(i - template.SizeX+1);
            }
            // Random.Range(0, Count - 1) excludes its upper bound; when Count is 1 the bound is 0
            // and index 0 is returned. An empty candidate list throws here.
            int startX = goodCells[Random.Range(0, goodCells.Count-1)];
            DrawGenerateTemplate(template, startX, startY, layer);
            for (int i = startX; i < startX + template.SizeX; i++)
            {
                // Only this layer's columns are marked, so later templates, dinosaurs and shell
                // enemies in this layer avoid the chest.
                afterTemplateBlockedCells[layer][i] = true;
            }
        }
    }

    /// <summary>
    /// Working copy of each layer's item entries. GetRandomItemForLayer removes entries whose count
    /// runs out.
    /// </summary>
    private Dictionary<GroundLayer, List<ItemCountEntry>> layerItems;

    /// <summary>
    /// Per-layer counts of what templates placed. GenerateMap creates them for every layer and
    /// clears them when generation ends.
    /// </summary>
    private Dictionary<GroundLayer, int> usedItems;
    private Dictionary<GroundLayer, int> usedStones;
    private Dictionary<GroundLayer, int> usedBlocks;
    private Dictionary<GroundLayer, int> usedBox;
    private Dictionary<GroundLayer, int> usedChests;
    private Dictionary<GroundLayer, int> usedKeys;
    private Dictionary<GroundLayer, KeyBehaviour> keyForBoxes;

    /// <summary>
    /// Возвращает предмет для слоя группы предметов (равномерно)
    /// Если количество равно 0 при вернет последнюю использованную запись
    /// </summary>
    public ItemCountEntry GetRandomItemForLayer(GroundLayer layer, bool inGround)
    {
        // Each remaining entry is equally likely, whatever its count, so an entry with 1 unit left
        // is picked as often as one with 10.
        List<ItemCountEntry> layerItems = this.layerItems[layer];
        int index = UnityEngine.Random.Range(0, layerItems.Count);
        ItemCountEntry entry = layerItems[index];
        entry.count--;
        // An entry is removed once its count reaches 0, but it is still returned for this draw. An
        // empty list throws at the indexer, because Random.Range(0, 0) returns 0.
        if (entry.count <= 0)
        {
            this.layerItems[layer].RemoveAt(index);
        }
        return entry;
    }

    ///has to be delayed until background generation
    public void GenerateBordersForLayers()
    {
        // Walks the layers and, each time the ground type changes, draws a border on the last row
        // of the previous band (startDepth - 1) for columns 1..50. Top door cells and cells that
        // cannot be dug are left out.
        if (layers.Length == 0)
        {
            return;
        }
        
        int iteration = 0;
        GroundLayerType lastType = layers[0].type;
        for (int i = 1; i < layers.Length; i++)
        {
            if (lastType != layers[i].type)
            {
                lastType = layers[i].type;
                var color = Color.white;
                // The first type change gets an opaque border, the second alpha 0.5 and every
                // later one alpha 0.3.
                if (iteration == 0)
                {
                    color.a = 1.0f;
                }
                else if (iteration == 1)
                {
                    color.a = 0.5f;
                }
                else
                {
                    color.a = 0.3f;
                }
                for (int j = 1; j < MAP_WIDTH - 1; j++)
                {
                    BlockController blockController = getBC(j, layers[i].startDepth - 1);
                    if (blockController != null && !blockController.IsTopDoor && blockController.IsDigable)
                    {
                        Sprite borderSprite = null;
                        int ind = Random.Range(0, 5);
                        if (ind == 0 || ind == 1)
                        {
                            borderSprite = borders[0];
                        }
                        else if (ind == 2 || ind == 3)
                        {
                            borderSprite = borders[1];
                        }
                        else
                        {
                            borderSprite = borders[2];
                        }
                        blockController.SetLayerBorder(borderSprite, color);
                    }
                }
                iteration++;
            }
        }
    }
    
    /// <summary>
    /// Static, so it outlives the scene and is shared by every instance.
    /// </summary>
    private static Dictionary<string, Sprite> cachedSprites = new Dictionary<string, Sprite>();

    public static Sprite GetCachedSprite(string name)
    {
        // A null name or an unknown name both return null.
        if (name == null)
        {
            return null;
        }
        if (cachedSprites.ContainsKey(name))
        {
            return cachedSprites[name];
        }
        return null;
    }

    public void CachSprites(Sprite[] sprites)
    {
        foreach (Sprite sprite in sprites)
        {
            // The cache is static, so a second load of the scene finds the names already there;
            // a name added again keeps the latest sprite.
            cachedSprites[sprite.name] = sprite;
        }
    }

    private void Awake()
    {
        // Assigned again here in case the instance was cleared by OnDestroy or OnApplicationQuit.
        Instance = this;

        foreach (var sprite in AllSprites)
        {
            var spriteName = sprite.name;
            
            if (spriteName.StartsWith("d_"))
            {
                // The name is parsed into neighbour and Rev flags, which become the sprite's
                // lookup key.
                SpriteFlags f = spriteName.StringToSpriteFlags();

                    EmptyBlockSprites.Add(f, sprite);


            }
        }

        //cached sprites
        try
        {
            // In the scene named "EditorScene" nothing is cached and neither loading nor
            // generation starts.
            if (!Application.loadedLevelName.Equals("EditorScene"))
            {
                CachSprites(AllSprites);
                // Needs the StonesController singleton to exist already.
                CachSprites(Singleton<StonesController>.Instance.RoundStones);
                CachSprites(DirtDarkSprites);
                CachSprites(DirtLightSprites);
                CachSprites(Dino1);
                CachSprites(Dino2);
                CachSprites(Dino3);
                CachSprites(LevelSprites);
                //map generation or loading
                if (!Singleton<Map>.Instance.LoadIfPossible())
                {
                    StartCoroutine(GenerateMap());
                }
                else
                {
                    StartCoroutine(LoadMap());
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    private void UpdateFilledCorners()
    {
        // Covers grid rows 0..MAP_HEIGTH-1; the bottom border row is not refreshed here.
        BlockController[,] map = Singleton<Map>.Instance.GetBlockMap();
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            for (int j = 0; j < MAP_HEIGTH; j++)
            {
                if (map[i, j] is FilledBlockController)
                    (map[i, j] as FilledBlockController).UpdateInnerCorners();
            }
        }
    }

    /// <summary>
    /// Progress percentage: 50 at the start, 51–57 during generation, taken from the save
    /// enumerator during a full save, and 91–96 during loading.
    /// </summary>
    public float loadingProgress = 50;

    /// <summary>
    /// Pauses time and rebuilds each saved block from its database record, yielding every 100
    /// blocks so the work is spread across frames. It then patches grid holes, adds the bottom
    /// border row, restores the dinosaur areas and loads the other controllers one frame apart
    /// before resuming time.
    /// </summary>
    private IEnumerator LoadMap()
    {
        Time.timeScale = 0;
        Singleton<PlayerController>.Instance.Init();

        Map map = Singleton<Map>.Instance;
        loadingProgress = 50;
        float counter = 0;
        GroundLayerType layer = null;
        int y0 = 0;
        var tiles = Singleton<DBController>.Instance.GetObjects<DBDataUBlock>();

        using (IEnumerator<DBDataUBlock> tilesEnum = tiles.GetEnumerator())
        {
            while (tilesEnum.MoveNext())
            {
                counter++;
                // Saved PositionY is a world value of 0 or less, so its absolute value is the grid
                // row. layers[row / 5] picks the ground type, so row 89 needs layers[17].
                y0 = Mathf.Abs(tilesEnum.Current.PositionY);
                layer = layers[y0/5].type;

                BlockController blockObject = null;
                if (tilesEnum.Current.BlockType == BlockType.EMPTY)
                {
                    // An empty cell on row 0 becomes a top block, which draws the surface hole.
                    if (tilesEnum.Current.PositionY == 0)
                    {
                        blockObject = map.Init<TopBlockController>(tilesEnum.Current);
                    }
                    else
                    {
                        blockObject = map.Init<EmptyBlockController>(tilesEnum.Current);
                    }
                    // Dirt index example: column 5, row 10 gives (5 % 4) * 4 + 10 % 4 = 4 + 2 = 6.
                    blockObject.SetStones(DirtDarkSprites[(tilesEnum.Current.PositionX % 4) * (4) + y0%4]);
                }
                else
                {
                    blockObject = map.Init<FilledBlockController>(tilesEnum.Current);
                    if (blockObject)
                    {
                        if (tilesEnum.Current.PositionY < LEVEL1_HEIGHT)
                        {
                            blockObject.SetStones(layer.stoneSprites[(tilesEnum.Current.PositionX % 4)*(4) + y0 % 4],
                                level1Color);
                        }
                        else if (tilesEnum.Current.PositionY < LEVEL2_HEIGHT)
                        {
                            blockObject.SetStones(layer.stoneSprites[(tilesEnum.Current.PositionX % 4) * (4) + y0 % 4],
                                level2Color);
                        }


                        if (tilesEnum.Current.PositionY < LEVEL3_HEIGHT)
                        {
                            blockObject.SetStones(layer.stoneSprites[(tilesEnum.Current.PositionX % 4) * (4) + y0 % 4],
                                level3Color);
                        }
                        else
                        {
                            blockObject.SetStones(layer.stoneSprites[(tilesEnum.Current.PositionX % 4) * (4) + y0 % 4],
                                level4Color);
                        }
                        blockObject.SetSprite(layer.mainSprite);
                    }

                }

                // A one-frame yield after every 100 blocks.
                if (counter%100 == 0)
                    yield return null;
            }
        }
        // Any grid cell still without a block after loading gets an empty block, a top block on
        // row 0. It is put on the change list so the next save writes it. A failure here is logged
        // and loading goes on.
        try
        {
            BlockController[,] bms = Singleton<Map>.Instance.GetBlockMap();
            for (int i = 0; i < MapController.MAP_WIDTH; i++)
            {
                for (int j = 0; j < MapController.MAP_HEIGTH; j++)
                {
                    if (bms[i,j] == null)
                    {
                        // The world position uses -j because grid rows go down into negative y.
                        Vector2 position = new Vector2(i, -j);
                        SetEmptyBlock(position,
                            j == 0
                                ? Singleton<Map>.Instance.Init<TopBlockController>(position)
                                : Singleton<Map>.Instance.Init<EmptyBlockController>(position), false);
                        Singleton<DBController>.Instance.AddToChangeList(position);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Fail repair map exception", e));
        }
        
        // The bottom border row is not saved, since SaveFullMap stops at MAP_HEIGTH - 1. It is
        // rebuilt on every load from the last layer's type and gets its border stones in
        // InitFilledBlockController.
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            InitFilledBlockController(i, MAP_HEIGTH, layers[layers.Length - 1].type);
        }

        for (int i = 0; i < MAP_WIDTH; i ++)
        {
            // Top door columns refresh their colliders once the whole surface row exists.
            BlockController nbc = getBC(i, 0);
            if (nbc != null && nbc.IsTopDoor)
            {
                (nbc as TopBlockController).UpdateColliders(false);
            }
        }

        // The same three parameter ids are written by GenerateDino; each record carries an area
        // position and its dug flag.
        dino1 = Singleton<DBController>.Instance.GetParamData(1600);
        dino2 = Singleton<DBController>.Instance.GetParamData(1700);
        dino3 = Singleton<DBController>.Instance.GetParamData(1800);
        dino1Position = (dino1.ObjectValue as IVector2).GetVector2();
        dino2Position = (dino2.ObjectValue as IVector2).GetVector2();
        dino3Position = (dino3.ObjectValue as IVector2).GetVector2();
        // Dinosaur sprites are painted only on cells that are already empty.
        DinosCheckAndSpawn();
        GenerateBordersForLayers();
        loadingProgress = 91f;
        yield return null;
        Singleton<TunnelsController>.Instance.Load();
        loadingProgress = 92f;
        yield return null;
        Singleton<ItemsController>.Instance.LoadIfPossible();
        loadingProgress = 93f;
        yield return null;
        Singleton<ChestController>.Instance.Load();
        loadingProgress = 94f;
        yield return null;
        Singleton<StonesController>.Instance.LoadIfPossible();
        loadingProgress = 95f;
        yield return null;
        // Pathfinding is set up before enemies load and set up again after admin walls, top
        // colliders and corners are in place.
        CellPathfind.Instance.Init();
        yield return null;
        EnemiesController.Instance.Load();
        loadingProgress = 96f;
        yield return null;
        Singleton<AdminWallController>.Instance.SpawnWalls();
        Singleton<UseableItemController>.Instance.LoadIfPossible();
        UpdateTopCollidersInfo();
        UpdateFilledCorners();
        CellPathfind.Instance.Init();
        Singleton<SleepController>.Instance.Init(false, false, true);
        // These calls set the dug flag (and saveDino) for areas found fully dug; their return
        // values are not used here.
        CheckFullDinoDig(0);
        CheckFullDinoDig(1);
        CheckFullDinoDig(2);
        LoadingScreen.loadedMap = true;
        // If the dog is in the air, the pause panel is shown and sleep ends. Otherwise time
        // resumes unless the tutorial window is open.
        if (DogBehaviour.instance.InAir())
        {
            PausePanel.Instance.ShowPause(true);
            Singleton<SleepController>.Instance.WakeUp();
        }
        else if (!Singleton<FrameTutorialController>.Instance.window.gameObject.activeInHierarchy)
            Time.timeScale = 1;

        // Returning an int from a Unity coroutine waits one frame; after that, hole sprites are
        // refreshed and autosave starts.
        yield return 96;
        CheckHoles();
        Singleton<DBController>.Instance.StartAutoSave();
    }

    private void CheckHoles()
    {
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            // Only row 0 can hold top blocks, so only that row is checked.
            TopBlockController block = Singleton<Map>.Instance.GetBlockController(i, 0) as TopBlockController;
            if (block != null)
                block.UpdateHoleSprite();
        }
    }

    private void GenerateDino(int layerId)
    {
        // Accepts 1, 4 or 8 and places the matching dinosaur in a random layer of that group: 1
        // picks layer 1..2, 4 picks 4..6 and 8 picks 8..11, because the int Random.Range excludes
        // its maximum. Any other value leaves width and length at 0.
        int dino = 0;  //0 - пусто; 1 - ДИНОЗАВР 1 layer; 2 - ДИНОЗАВР 2 layer; 3 - ДИНОЗАВР 3 layer;
        int dinoLength = 0;
        int dinoWidth = 0;
        switch (layerId)
        {
            case 1:
                dino = 1;
                layerId = Random.Range(1, 3);
                dinoWidth = Dino1Width;
                dinoLength = Dino1Length;
                break;
            case 4:
                dino = 2;
                layerId = Random.Range(4, 7);
                dinoWidth = Dino2Width;
                dinoLength = Dino2Length;
                break;
            case 8:
                dino = 3;
                layerId = Random.Range(8, 12);
                dinoWidth = Dino3Width;
                dinoLength = Dino3Length;
                break;
        }
        GroundLayer layer = layers[layerId];
        bool[] blockedX = afterTemplateBlockedCells[layer];
        int curFirstFalse = 0;
        List<int> goodCells = new List<int>();
        // Every start column whose run of free columns is at least the dinosaur's width becomes a
        // candidate; for width 5 with columns 1..10 free, the starts are 1..6.
        for (int i = 0; i < blockedX.Length; i++)
        {
            if (!blockedX[i])
                curFirstFalse++;
            else
                curFirstFalse = 0;
            if (curFirstFalse >= dinoWidth)
                goodCells.Add(i - dinoWidth + 1);
        }
        // When the dinosaur is taller than the layer band allows, only start columns that are also
        // free in the layer above are kept.
        if (dinoLength+1 > layer.endDepth - layer.startDepth)
        {
            GroundLayer layer2 = layers[layerId-1]; //предыдущий слой
            bool[] blockedX2 = afterTemplateBlockedCells[layer2];
            int curFirstFalse2 = 0;
            List<int> goodCells2 = new List<int>();
            for (int i = 0; i < blockedX2.Length; i++)
            {
                if (!blockedX2[i])
                    curFirstFalse2++;
                else
                    curFirstFalse2 = 0;
                if (curFirstFalse2 >= dinoWidth)
                    goodCells2.Add(i - dinoWidth + 1);
            }
            goodCells = goodCells.Where(i => goodCells2.Contains(i)).ToList();
        }
        int startX = goodCells[Random.Range(0, goodCells.Count-1)];
        // startY is a grid row inside the chosen layer, leaving room for dinoLength rows before
        // endDepth.
        int startY = Random.Range(layer.startDepth, layer.endDepth - dinoLength);
        // The chosen top-left cell is stored, then written to a new parameter record, which is
        // added to the database.
        switch (dino)
        {
            case 1:
                dino1Position = new Vector2(startX, startY);
                dino1 = new DBParametrData(1600);
                dino1.SetObjectContinedObject(new IVector2(dino1Position), typeof(IVector2).ToString());
                Singleton<DBController>.Instance.AddObject<DBParametrData>(dino1, false);
                break;
            case 2:
                dino2Position = new Vector2(startX, startY);
                dino2 = new DBParametrData(1700);
                dino2.SetObjectContinedObject(new IVector2(dino2Position), typeof(IVector2).ToString());
                Singleton<DBController>.Instance.AddObject<DBParametrData>(dino2, false);
                break;
            case 3:
                dino3Position = new Vector2(startX, startY);
                dino3 = new DBParametrData(1800);
                dino3.SetObjectContinedObject(new IVector2(dino3Position), typeof(IVector2).ToString());
                Singleton<DBController>.Instance.AddObject<DBParametrData>(dino3, false);
                break;
        }
        // Marks the dinosaur's columns in every layer its rows pass through, using row / 5 as the
        // layer index. Example: startY 12 and length 8 cover rows 12..19, which blocks layers 2
        // and 3.
        int curLayer = 0;
        for (int i = startY; i < startY + dinoLength; i++)
        {
            if (curLayer != i / 5)
            {
                curLayer = i / 5;
                for (int j = startX; j < startX + dinoWidth; j++)
                {
                    afterTemplateBlockedCells[layers[curLayer]][j] = true;
                }
            }
        }
    }

    /// <summary>
    /// Fills every grid row with filled blocks of the current layer's type plus the bottom border
    /// row, then creates the per-layer counters. The placement order matters: chest templates come
    /// first and block columns, dinosaurs avoid those columns, and the quota fills subtract what
    /// templates used. Finally it clears the generation state and starts the full save.
    /// </summary>
    private IEnumerator GenerateMap()
    {
        mapGenerated = true;
        generationInfo = new MapGenerationInfo();
        int curLayer = 0;
        GroundLayer layer = layers[curLayer];
        GroundLayerType lastType = layer.type;
        // endDepth is inclusive: the layer changes on the row after it.
        int tilesBeforeChange = layers[0].endDepth + 1;
        for (int j = 0; j < MAP_HEIGTH; j++)
        {
            if (j == tilesBeforeChange)
            {
                curLayer++;
                layer = layers[curLayer];
                lastType = layer.type;
                tilesBeforeChange = layer.endDepth + 1;
            }
            for (int i = 0; i < MAP_WIDTH; i++)
            {
                InitFilledBlockController(i, j, layer.type);
            }
        }
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            InitFilledBlockController(i, MAP_HEIGTH, layer.type);
        }
        List<GroundLayer> layersList = layers.ToList();
        usedItems = new Dictionary<GroundLayer, int>();
        usedStones = new Dictionary<GroundLayer, int>();
        usedBlocks = new Dictionary<GroundLayer, int>();
        usedBox = new Dictionary<GroundLayer, int>();
        usedKeys = new Dictionary<GroundLayer, int>();
        usedChests = new Dictionary<GroundLayer, int>();
        keyForBoxes = new Dictionary<GroundLayer, KeyBehaviour>();
        layerItems = new Dictionary<GroundLayer, List<ItemCountEntry>>();
        layersList.ForEach(l =>
        {
            layerItems.Add(l, new List<ItemCountEntry>());
            usedItems.Add(l, 0);
            usedStones.Add(l, 0);
            usedBlocks.Add(l, 0);
            usedBox.Add(l, 0);
            usedKeys.Add(l, 0);
            usedChests.Add(l, 0);
            afterTemplateBlockedCells.Add(l, new bool[MAP_WIDTH]);
            // The side border columns can never hold a template, a dinosaur or a shell enemy.
            afterTemplateBlockedCells[l][0] = true;
            afterTemplateBlockedCells[l][afterTemplateBlockedCells[l].Length - 1] = true;
        });
        loadingProgress = 51f;
        yield return null;
        // Copies each layer's configured item entries into its working pool before any item is
        // drawn.
        layersList.ForEach(l => l.items.ToList().ForEach(entry => layerItems[l].Add(entry)));
        loadingProgress = 53f;
        loadingProgress = 54f;
        yield return null;
        // Columns outside 0..51 are skipped; every other listed column gets an admin stone on the
        // surface row.
        if (buildingsStonesArray != null)
        {
            for (int i = 0; i < buildingsStonesArray.Length; i++)
            {
                int x = buildingsStonesArray[i];
                if (x < 0 || x >= MAP_WIDTH)
                    continue;
                DrawStone(x, 0, false, true);
            }
        }
        layersList.ForEach(DrawChestsAndKeys);
        GenerateDino(1);
        GenerateDino(4);
        GenerateDino(8);
        layersList.ForEach(l => DrawAllForLayer(l, l.keyBox != null));
        layersList.ForEach(DrawAllItemForLayer);
        loadingProgress = 55f;
        yield return null;
        loadingProgress = 56f;
        yield return null;
        foreach (GroundLayer spawnLayer in layersList)
        {
            // A second placement pass: each layer's in-cell enemy count goes onto the first
            // spawnable blocks of its full depth range.
            List<FilledBlockController> blocks = Singleton<ItemsController>.Instance.GetSpawnAbleBlocks(spawnLayer.startDepth, spawnLayer.endDepth, 1f);
            for (int i = 0; i < spawnLayer.incellEnemies; i++)
            {
                EnemiesController.Instance.SetIncellEnemyToBlock(blocks[i].Position);
            }
        }
        // Entries still in the first layer's pool were not placed, and each is logged as an error
        // with its remaining count.
        foreach (ItemCountEntry entry in layerItems[layers[0]])
        {
            Debug.LogError(entry.item + " " + entry.count);
        }
        usedItems.Clear();
        usedStones.Clear();
        usedBlocks.Clear();
        usedBox.Clear();
        usedKeys.Clear();
        usedChests.Clear();
        keyForBoxes.Clear();
        loadingProgress = 57f;
        GenerateBordersForLayers();
        UpdateTopCollidersInfo();
        Singleton<PlayerController>.Instance.Init();
        // From here on DrawBox cannot be used, because it needs generationInfo.
        generationInfo = null;
        UpdateFilledCorners();
        yield return null;
        // The full save runs as its own coroutine and sets its own progress values.
        StartCoroutine(SaveFullMap());
        yield return null;
    }

    private void GenerateTutorialMap()
    {
        // Builds an eight-row map and fences it with admin stones. The surface is open only at
        // columns 17..23, columns 16 and 24 wall rows 0..4, and rows 5..7 are solid, which leaves
        // a pocket of diggable ground between the walls.
        mapGenerated = true;
        int curLayer = 0;
        GroundLayer layer = layers[curLayer];
        GroundLayerType lastType = layer.type;
        int tilesBeforeChange = layers[0].endDepth + 1;
        for (int j = 0; j < 8; j++)
        {
            bool layerChanged = j == tilesBeforeChange;
            if (layerChanged)
            {
                curLayer++;
                layer = layers[curLayer];
                layerChanged = lastType != layer.type;
                lastType = layer.type;
                tilesBeforeChange = layer.endDepth + 1;
            }
            for (int i = 0; i < MAP_WIDTH; i++)
            {
                InitFilledBlockController(i, j, layer.type);
            }
        }
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            if (i >= 17 && i<= 23)
                continue;
            DrawStone(i, 0, false, true);
        }
        for (int k = 0; k < 5; k++)
        {
            DrawStone(16, k, false, true);
            DrawStone(24, k, false, true);
        }
        for (int i = 0; i<MAP_WIDTH; i++)
        {
            DrawStone(i, 5, false, true);
            DrawStone(i, 6, false, true);
            DrawStone(i, 7, false, true);
        }
        FilledBlockController block = (FilledBlockController)getBC(21, 1);
        GenerateBordersForLayers();

        LoadingScreen.loadedMap = true;
        Singleton<AdminWallController>.Instance.SpawnWalls();
        UpdateTopCollidersInfo();
        CellPathfind.Instance.Init();
        if (!Singleton<FrameTutorialController>.Instance.window.gameObject.activeInHierarchy)
            Time.timeScale = 1;
        Singleton<PlayerController>.Instance.Init();
    }

	 	 	
    private MapGenerationInfo generationInfo;
    
    private IEnumerator SaveFullMap()
    {
        // Marks the database as saving and pauses time, then queues the record of every grid block
        // on rows 0..MAP_HEIGTH-1.
        Singleton<DBController>.Instance.autoSavingNow = true;
        Time.timeScale = 0;
        DBController db = Singleton<DBController>.Instance;
        Map map = Singleton<Map>.Instance;
        loadingProgress = 58;
        for (int i = 0; i < MAP_WIDTH; i ++)
        {
            for (int j = 0; j < MAP_HEIGTH; j ++)
            {
                db.AddObject<DBDataUBlock>(map.GetBlockController(i, j).Element, false);
            }
        }
        IEnumerator enumerator = Singleton<DBController>.Instance.SaveFull();
        do
        {
            // Each frame the save enumerator's current value, expected to be an int, becomes the
            // progress; a value of 0 is shown as 90.
            loadingProgress = (int) enumerator.Current;
            if (loadingProgress == 0)
                loadingProgress = 90;
            yield return null;
        }
        while (enumerator.MoveNext());
        Debug.LogWarning("SAVE FULL MAP");
    }
    
    /// <summary>
    /// Indexed [column, row]; UpdatePathfindMap writes 0 for empty cells and 1 for all others.
    /// </summary>
    public int[,] pathfindingMap;
    /// <summary>
    /// Columns that get an admin stone on the surface row when a map is generated.
    /// </summary>
    public int[] buildingsStonesArray;
    
    private void UpdatePathfindingCell(int x, int y, int value)
    {
        pathfindingMap[x, y] = value;
    }

    private void UpdatePathfindMap()
    {
        pathfindingMap = new int[MAP_WIDTH, MAP_HEIGTH];
        for (int x = 0; x < MAP_WIDTH; x++)
        {
            for (int y = 0; y < MAP_HEIGTH; y++)
            {
                pathfindingMap[x, y] = getBC(x, y, false).IsEmpty ? 0 : 1;
            }
        }
    }

    /// <summary>
    /// Gets the cost for item.
    /// </summary>
    /// <returns>The cost for item.</returns>
    /// <param name="item">Item.</param>
    public int GetCostForItem(ItemBehaviour item)
    {
        return item.price;
    }


    
    private bool IsSideBorder(int x)
    {
        return x == MAP_WIDTH - 1 || x == 0;
    }

    private bool IsTopBorder(int y)
    {
        return y == 0;
    }

    private bool IsBottomBorder(int y)
    {
        // The bottom border is the extra row just below the last grid row, not row MAP_HEIGTH - 1.
        return y == MAP_HEIGTH;
    }

    private bool IsBorder(int x, int y)
    {
        return IsTopBorder(y) || IsBottomBorder(y) || IsSideBorder(x);
    }
    
    private void InitFilledBlockController(int x, int y, GroundLayerType type)
    {
        // Creates a filled block at world (x, -y) with the layer type's main sprite. The bottom
        // row gets a stone spawned with the admin argument set; side columns get a plain square
        // stone; every other cell gets a textured stone sprite.
        FilledBlockController fillController = Singleton<Map>.Instance.Init<FilledBlockController>(new Vector2(x, -y));
        fillController.SetSprite(type.mainSprite);
        if (IsBottomBorder(y))
        { 
            Singleton<StonesController>.Instance.SpawnStone(fillController ,false, true, new DBDataStone
            {
                Circle = false, level = LevelController.currentLevel
            });
        }
        else
        {
            if (IsSideBorder(x))
            {
                Singleton<StonesController>.Instance.SpawnStone(fillController, false, false, new DBDataStone
                {
                    Circle = false, level = LevelController.currentLevel
                });
            }
            else
            {
                SetStonesSprite(fillController, x, y, type.stoneSprites);
            }
            if(IsTopBorder(y))
            {
                // Shadow and grass pieces repeat across the surface by column: with 4 shadow
                // sprites, column 6 uses shadow 2.
                fillController.SetTopShadow(x % TopShadowSprites.Length);
                fillController.SetGrass(x % TopGrassSprites.Length);
            }
        }
    }

    public void SetStonesSprite(BlockController clone, int x, int y, Sprite[] arraySprites)
    {
        // Index example: row 6, column 9 gives 6 % 4 * 4 + 9 % 4 = 8 + 1 = 9, so the array needs
        // 16 sprites.
        var sprite = arraySprites[y % 4 * 4 + x % 4];
        
        if (y < LEVEL1_HEIGHT)
        {
            clone.SetStones(sprite,level1Color);
        }
        else if (y < LEVEL2_HEIGHT)
        {
            clone.SetStones(sprite,level2Color);
        }


        if (y < LEVEL3_HEIGHT)
        {
            clone.SetStones(sprite,level3Color);
        }
        else
        {
            clone.SetStones(sprite,level4Color);
        }
        
    }

    private void SetEmptyBlock(Vector2 blockPosition, BlockController clone, bool UpdateHoleSprite)
    {
        // The grid slot comes from the clone's transform position, so the clone must already sit
        // at blockPosition.
        int x, y;
        getIndex(clone.transform.position, out x, out y);
        Singleton<Map>.Instance.SetBlockController(x,y, clone);
        clone.SetPosition(blockPosition);
        EmptyBlockController ebc = (EmptyBlockController) clone;
        // New empty blocks get a random Rev variant.
        SetSpriteForEmptyBlock(ebc, true);
        ebc.SetBorderSprite(Singleton<Map>.Instance.GetRandomBorderSprites());
        int i, j;
        getIndex(clone.transform.position, out i, out j);
        clone.SetStones(DirtDarkSprites[j % 4 * (4) + i % 4]);
        clone.transform.parent = ParentInHierarchy.transform;
        if (!clone.IsTopDoor)
        {
            bool canGet = false;
            // A cell inside a dinosaur area gets its sprite painted. The area counts as finished
            // only when every cell in it is empty, and CheckFullDinoDig then reports whether this
            // is the first time.
            if (DinoSpawnCheck(i,j, dino1Position, Dino1, Dino1Width, Dino1Length, ebc))
            {
                if (DinoDigoutCheck(dino1Position, Dino1Width, Dino1Length))
                {
                    canGet = CheckFullDinoDig(0);
                }
            }
            if (DinoSpawnCheck(i, j, dino2Position, Dino2, Dino2Width, Dino2Length, ebc))
            {
                if (DinoDigoutCheck(dino2Position, Dino2Width, Dino2Length))
                {
                    canGet = CheckFullDinoDig(1);
                }
            }
            if (DinoSpawnCheck(i,j, dino3Position, Dino3, Dino3Width, Dino3Length, ebc))
            {
                if (DinoDigoutCheck(dino3Position, Dino3Width, Dino3Length))
                {
                    canGet = CheckFullDinoDig(2);
                }
            }
            if (canGet)
            {
                // The achievement receives the total number of dinosaurs dug out so far, not just
                // 1.
                int n = 0;
                if (dino1.BoolValue) n++;
                if (dino2.BoolValue) n++;
                if (dino3.BoolValue) n++;
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_FULL_DINO, n);
            }
        }
        else if (UpdateHoleSprite)
        {
            (clone as TopBlockController).UpdateHoleSprite();
        }
        // The four orthogonal neighbours recheck their own neighbours last, after this cell is
        // registered as empty.
        CheckNeighbours(blockPosition);
    }

    /// <summary>
    /// Index 1 and 2 select the second and third dinosaur; any other value checks the first. It
    /// returns true only the first time the area is found dug: every cell is empty or holds an
    /// admin stone. Then it sets the record's flag and saveDino.
    /// </summary>
    private bool CheckFullDinoDig(int index)
    {
        Vector2 dinoPosition = dino1Position;
        float dinoWidth = Dino1Width;
        float dinoLenght = Dino1Length;
        switch (index)
        {
            case 1:
                dinoPosition = dino2Position;
                dinoWidth = Dino2Width;
                dinoLenght = Dino2Length;
                break;
            case 2:
                dinoPosition = dino3Position;
                dinoWidth = Dino3Width;
                dinoLenght = Dino3Length;
                break;
            default:
                break;
        }
        bool canGet = true;
        BlockController nbc = null;
        for (int i = (int) dinoPosition.x; canGet && i < dinoPosition.x + dinoWidth; i++)
        {
            for (int j = (int)dinoPosition.y; canGet && j < dinoPosition.y + dinoLenght; j++)
            {
                // Every cell of the area must exist in the grid, or the property access throws.
                nbc = getBC(i, j);
                if (!nbc.IsEmpty && nbc.ContainType!=ContainObjectType.AdminStone)
                {
                    canGet = false;
                };
            }
        }
        if (canGet)
        {
            switch (index)
            {
                case 0:
                    if (dino1.BoolValue == true) return false;
                    dino1.BoolValue = true;
                    break;
                case 1:
                    if (dino2.BoolValue == true) return false;
                    dino2.BoolValue = true;
                    break;
                case 2:
                    if (dino3.BoolValue == true) return false;
                    dino3.BoolValue = true;
                    break;
                default:
                    break;
            }
            saveDino = true;
        }
        
        return canGet;
    }

    private void CheckNeighbours(Vector2 v)
    {
        BlockController nbc = getBC(new Vector2(v.x+1, v.y)); 
        if (nbc != null)
        {
            nbc.CheckNeighbours();
        }
        nbc = getBC(new Vector2(v.x-1, v.y));
        if (nbc != null)
        {
            nbc.CheckNeighbours();
        }
        nbc = getBC(new Vector2(v.x, v.y + 1));
        if (nbc != null)
        {
            nbc.CheckNeighbours();
        }
        nbc = getBC(new Vector2(v.x, v.y-1));
        if (nbc != null)
        {
            nbc.CheckNeighbours();
        }
    }

    /// <summary>
    /// Replaces the dug cell with an empty block, a top block on row 0. It refreshes the three
    /// cells on the side the dig came from right away and returns the three cells ahead as
    /// updateAfter. The two side cells are returned as updateWhile. Finally a stone directly above
    /// is made to fall.
    /// </summary>
    private void DigBlockC(Direction direction, Vector2 position, out List<BlockController> updateWhile, out List<BlockController> updateAfter, bool sourceIsGeneration)
    {
        EmptyBlockController digOrigin = null;
        bool updateSprite = true;
        if (Mathf.Approximately(position.y, 0))
        {
            digOrigin = Singleton<Map>.Instance.Init<TopBlockController>(position);
            // On the surface row the hole sprite is refreshed only when digging down into it.
            updateSprite = direction == Direction.Down;
        }
        else
        {
            digOrigin = Singleton<Map>.Instance.Init<EmptyBlockController>(position);
        }
        SetEmptyBlock(position, digOrigin, updateSprite);
        
        List<BlockController> bcsToUpdate = new List<BlockController>(3);
        updateAfter = new List<BlockController>(3);
        updateWhile = new List<BlockController>(2);
        switch (direction)
        {
            case Direction.Down:
                bcsToUpdate.Add(getBC(position + directionVectors[Direction.UpLeft]));
                bcsToUpdate.Add(getBC(position + directionVectors[Direction.Up]));
                bcsToUpdate.Add(getBC(position + directionVectors[Direction.UpRight]));
                updateAfter.Add(getBC(position + directionVectors[Direction.DownLeft]));
                updateAfter.Add(getBC(position + directionVectors[Direction.Down]));
                updateAfter.Add(getBC(position + directionVectors[Direction.DownRight]));
                break;
            case Direction.Left:
            case Direction.Right:
                //change bcs to update while
                if (direction == Direction.Right)
                {
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.DownLeft]));
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.Left]));
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.UpLeft]));
                }
                else
                {
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.DownRight]));
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.Right]));
                    bcsToUpdate.Add(getBC(position + directionVectors[Direction.UpRight]));
                }
                // For Left or Right, OR-ing with Up and Down forms the diagonal keys, for example
                // Right | Up for UpRight.
                updateAfter.Add(getBC(position + directionVectors[direction | Direction.Up]));
                updateAfter.Add(getBC(position + directionVectors[direction]));
                updateAfter.Add(getBC(position + directionVectors[direction | Direction.Down]));
                break;
            case Direction.Undefined:
                // With no direction, all eight neighbours are refreshed and nothing is returned
                // for later.
                foreach (var v in directionVectors)
                {
                    if (v.Key != Direction.Undefined)
                    {
                        bcsToUpdate.Add(getBC(position + v.Value));
                    }
                }
                break;
        }
        UpdateBlocks(bcsToUpdate);
        BlockController point = null;
        switch (direction)
        {
            case Direction.Down:
                point = getBC(position + directionVectors[Direction.Right]);
                if (point)
                {
                   updateWhile.Add(point);
                }
                point = getBC(position + directionVectors[Direction.Left]);
                if (point)
                {
                   updateWhile.Add(point);
                }
                break;
            case Direction.Right:
            case Direction.Left:
                point = getBC(position + directionVectors[Direction.Up]);
                if (point)
                {
                   updateWhile.Add(point);
                }
                point = getBC(position + directionVectors[Direction.Down]);
                if (point)
                {
                   updateWhile.Add(point);
                }
                break;
        }
        List<BlockController> capturedUpdateWhile = new List<BlockController>(updateWhile.Count);
        foreach (var bc in updateWhile)
        {
            if (!bc.IsEmpty)
            {
                capturedUpdateWhile.Add(bc);
            }
        }
        UpdateBlocks(capturedUpdateWhile);
        StoneCheck(position, sourceIsGeneration);
    }

    public void UpdateNeighbourBlocks(Vector2 position)
    {
        // Every Direction value except Undefined is visited, and filled neighbours recompute their
        // inner corners.
        foreach (Direction dir in Enum.GetValues(typeof (Direction)))
        {
            if (Direction.Undefined.Equals(dir))
            {
                continue;
            }
            BlockController nbc = GetNeighbour(position, dir);
            if (nbc != null && nbc is FilledBlockController)
            {
                ((FilledBlockController) nbc).UpdateInnerCorners();
            }
        }
    }

    public void UpdateBlocks(IEnumerable<BlockController> bcs)
    {
        foreach (BlockController bc in bcs)
        {
            UpdateBlock(bc);
        }
    }

    /// <summary>
    /// Null or destroyed blocks are ignored; only empty blocks get their shape recomputed, keeping
    /// their current Rev variant.
    /// </summary>
    public void UpdateBlock(BlockController bc)
    {
        if (!bc)
        {
            return;
        }
        if (bc.IsEmpty)
        {
            SetSpriteForEmptyBlock(bc as EmptyBlockController);
        }
    }

    private void StoneCheck(Vector2 blockPosition, bool sourceIsGeneration)
    {
        // The cell above the dug one is the only one checked, since its stone has just lost its
        // support.
        BlockController upBlock = getBC(blockPosition + directionVectors[Direction.Up]);
        StoneCheck(upBlock, sourceIsGeneration);
    }

    private void StoneCheck(BlockController stoneBlock, bool sourceIsGeneration)
    {
        // Only stones with a DropStoneBehaviour can shake and fall.
        if (stoneBlock != null && stoneBlock.IsContainItem && stoneBlock.ContainType == ContainObjectType.Stone)
        {
            DropStoneBehaviour sbeh = stoneBlock.ContainObject.GetComponent<DropStoneBehaviour>();
            if (sbeh != null)
            {
                sbeh.ShakeAndDrop(sourceIsGeneration);
            }
        }
    }

    public void StoneCheckAndDrop(BlockController bc, bool sourceIsGeneration)
    {
        try
        {
            // The stone in bc falls only when the cell under it is empty. Any exception, such as a
            // null bc, ends the check without a drop.
            BlockController bottom = getBC(bc.Position + directionVectors[Direction.Down]);
            if (bottom.IsEmpty)
                StoneCheck(bc, sourceIsGeneration);
        }
        catch (Exception)
        {
            return;
        }
    }

    private EmptyBlockController DestroyForDigBlock(BlockController current, bool updateSprite, bool wihAddToDB)
    {
        // The new top or empty block is created at the old block's world position before the old
        // one is destroyed.
        EmptyBlockController clone = null;
        if (current.transform.position.y == 0)
        {
            clone = Singleton<Map>.Instance.Init<TopBlockController>((Vector2) current.transform.position);
        }
        else
        {
            clone = Singleton<Map>.Instance.Init<EmptyBlockController>((Vector2) current.transform.position);
        }
        MapController.Instance.SetEmptyBlock((Vector2)current.transform.position, clone, updateSprite);
        // When saving, the old filled record is queued for deletion and the empty and top cells in
        // the 3x3 square around it are marked changed.
        if (wihAddToDB)
        {
            DeleteAndSaveNeightBlocks((int)current.Position.x, (int)Mathf.Abs(current.Position.y), 1, current.Element);
        }
        current.Destroy();
        return clone;
    }

    /// <summary>
    /// Uses the same cell shape as ExplodeZone and returns true as soon as the cell under the dog
    /// is in the blast. The dog's cell is sampled half a cell to the right of its transform.
    /// </summary>
    public bool DogInExplodeZone(int range, Vector2 center)
    {
        int cx = Mathf.RoundToInt(center.x);
        int cy = Mathf.RoundToInt(center.y);
        BlockController dogBlock = getBC((Vector2) (DogBehaviour.instance.transform.position + new Vector3(0.5f, 0)));
        if (dogBlock == null)
        {
            return false;
        }
        bool dogInside = false;
        if (range > 0)
        {
            // rowLength = (range - 1) / 2 + 1. An even range gives a square: range 2 covers 3x3.
            // An odd range gives a diamond: range 1 is a 5-cell plus and range 3 is 13 cells with
            // half-widths 0, 1, 2, 1, 0.
            int rowLength = (range - 1)/2 + 1;
            bool rowLengthCorrect = !((range - 1)%2 == 0);
            for (int i = -rowLength; i <= rowLength; i++)
            {
                int currentLength = rowLengthCorrect ? rowLength : rowLength - Math.Abs(i);
                for (int j = -currentLength; j <= currentLength; j++)
                {
                    BlockController current = Singleton<MapController>.Instance.getBC(cx + j, cy + i, false);
                    dogInside |= current == dogBlock;
                    if (dogInside)
                    {
                        return true;
                    }
                }
            }
        }
        return dogInside;
    }
    
    /// <summary>
    /// Clears the blast shape around the rounded center; range 0 clears only the center and deals
    /// no damage. Afterwards it reshapes every block in a square one cell wider than range on each
    /// side, and the center may be a world position.
    /// </summary>
    public void ExplodeZone(int range, Vector2 center, bool animateSmallExplode, bool animateBigExplode, Vector3? explodeScale,
        bool chestControllerSend, bool sound, bool withAddToDB, bool sourceIsGeneration = true)
    {
        if (sound)
            SoundsController.instance.PlaySound(AudioTypes.ROCKET_EXPLORATION);
        int cx = Mathf.RoundToInt(center.x);
        int cy = Mathf.RoundToInt(center.y);
        if (animateBigExplode)
        {
            var explodeClone = UnityEngine.Object.Instantiate(BombExplode,
                center, BombExplode.transform.rotation);
            // Turning the effect off and on again restarts its enable logic.
            explodeClone.SetActive(false);
            explodeClone.SetActive(true);
            if (explodeScale.HasValue)
            {
                explodeClone.transform.localScale = explodeScale.Value;
            }
        }
        int destinatedBlocksCount = 0;
        if (range > 0)
        {
            int rowLength = (range - 1)/2 + 1;
            bool rowLengthCorrect = !((range - 1)%2 == 0);
            var dogAndEnemiesBlockControllers = EnemiesController.Instance.GetActiveEnemiesBlocks();
            BlockController dogBlock = getBC((Vector2) (DogBehaviour.instance.transform.position + new Vector3(0.5f, 0)));
            // The dog's cell takes damage only while its rigidbody's center of mass is below world
            // y 0.5.
            if (DogBehaviour.instance.rigidbody2D.worldCenterOfMass.y < 0.5f)
            {
                dogAndEnemiesBlockControllers.Add(Singleton<HealthController>.Instance, dogBlock);
            }
            for (int i = -rowLength; i <= rowLength; i++)
            {
                int currentLength = rowLengthCorrect ? rowLength : rowLength - Math.Abs(i);
                for (int j = -currentLength; j <= currentLength; j++)
                {
                    if (ExplodeCell(cx, cy, j, i, animateSmallExplode, withAddToDB, dogAndEnemiesBlockControllers, range, sourceIsGeneration))
                    {
                        destinatedBlocksCount++;
                    }
                    // Each cell also shakes the stone in the cell directly above it, which is one
                    // world unit higher.
                    BlockController tbc = Singleton<MapController>.Instance.getBC(cx + j, cy + i + 1, false);
                    if (tbc != null)
                    {
                        if (tbc is FilledBlockController && (tbc as FilledBlockController).ContainType == ContainObjectType.Stone)
                        {
                            var bbeh = (tbc as FilledBlockController).ContainObject.GetComponent<BreakableMonoBehaviour>();
                            if (bbeh is DropStoneBehaviour)
                            {
                                (bbeh as DropStoneBehaviour).ShakeAndDrop(true);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (ExplodeCell(cx, cy, 0, 0, false, withAddToDB, null, 0, sourceIsGeneration))
            {
                destinatedBlocksCount++;
            }
        }
        if (withAddToDB)
        {
            // The achievement counts cells that were filled before the blast, and is reported only
            // for saved explosions.
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.BLOCK_EXPLODE, destinatedBlocksCount);
        } 

        if (chestControllerSend)
        {
            Singleton<ChestController>.Instance.ExplodeZone(center, range);
        }
        // The refresh square spans (2 * range + 3) cells per side: 9x9 for range 3.
        for (int u = -range - 1; u <= range + 1; u++)
        {
            for (int l = -range - 1; l <= range + 1; l++)
            {
                BlockController bc = Singleton<MapController>.Instance.getBC(cx  + u, cy + l, false);
                if (bc != null)
                {
                    if(bc.IsEmpty )
                        SetSpriteForEmptyBlock(bc as EmptyBlockController, false);
                    else
                        SetSpriteForFilledBlock(bc as FilledBlockController);
                    
                    // Non-corner cells on the square's top row get a stone-drop check, since the
                    // blast may have removed their support.
                    if (l == range + 1 && u != -range - 1 && u != range + 1)
                    {
                        StoneCheckAndDrop(bc, sourceIsGeneration);
                    }
                }
            }
        }
        
    }

    private bool ExplodeCell(int x, int y, int i, int j, bool animateSmallExplode, bool withAddToDB, 
        Dictionary<Healthable, BlockController> dogAndEnemiesBlockControllers = null, float range = 0, bool sourceIsGeneration = false)
    {
        // x and y are the world center, and i and j the offsets; getBC with valid false converts
        // world y to a grid row.
        BlockController current = Singleton<MapController>.Instance.getBC(x + i, y + j, false);
        if (dogAndEnemiesBlockControllers != null && dogAndEnemiesBlockControllers.ContainsValue(current))
        {
            foreach (var pair in dogAndEnemiesBlockControllers.Where(pair => pair.Value == current))
            {
                // A radius of exactly 3 deals the big-explosion damage and every other radius the
                // small one, applied to each enemy or the dog in this cell.
                if (Singleton<BuffController>.Instance.CanDamageByStoneAndTnt())
                    pair.Key.AddHealth(range == 3 ? -Singleton<HealthController>.Instance.healthDecreaseFromBigExplode : 
                        -Singleton<HealthController>.Instance.healthDecreaseFromSmallExplode);
            }
        }
        // The cell the dog is currently digging is left alone.
        if (DogBehaviour.instance != null && DogBehaviour.instance._digObject != null)
        {
            Vector2 pos = DogBehaviour.instance._digObject.Position;
            if (DogBehaviour.instance._digObject != null && pos.x == x + i && pos.y == y + j)
            {
                return false;
            }
        }
        // Border stones on the bottom row and side columns are never destroyed, and neither are
        // admin stones.
        if (current != null && !IsBottomBorder(-(y + j)) && !IsSideBorder(x + i))
        {
            BlockController nc = current;
            if (current.ContainType == ContainObjectType.AdminStone)
            {
                return false;
            }
            // A loose item is freed, a box is woken up, and any other contained object is
            // destroyed.
            if (nc.ContainObject != null)
            {
                GameObject o = nc.ContainObject;
                if (o)
                {
                    ItemBehaviour ibeh = o.GetComponent<ItemBehaviour>();
                    if (ibeh == null)
                    {
                        BoxBehaviour box = nc.ContainObject.GetComponent<BoxBehaviour>();
                        if (box != null)
                        {
                            box.WakeUp();
                        }
                        else
                        {
                            Destroy(o);
                        }
                    }
                    else
                    {
                        ibeh.SetIsContainedFalse(true, false);
                        ibeh.SetState(ItemBehaviour.ItemState.Free);
                    }
                }
            }
            DestroyForDigBlock(nc, true, withAddToDB);
            // Without database saving, the stone in the cell above is checked right away.
            if (!withAddToDB)
            {
                BlockController nbc = Singleton<MapController>.Instance.getBC(x + i, y + j + 1, false);
                StoneCheckAndDrop(nbc, sourceIsGeneration);
            }
            if (animateSmallExplode)
            {
                GameObject dropDustAnimation = dropDustAnimationsList.FirstOrDefault(o => !o.activeInHierarchy);
                if (dropDustAnimation == null)
                {
                    dropDustAnimation = Instantiate(DropDust, nc.Position, DropDust.transform.localRotation);
                    dropDustAnimationsList.Add(dropDustAnimation);
                }
                else
                {
                    dropDustAnimation.transform.position = nc.Position;
                }
                dropDustAnimation.SetActive(false);
                dropDustAnimation.SetActive(true);
            }
            // Returns whether the replaced block was filled, which is what ExplodeZone counts.
            return !nc.IsEmpty;
        }
        return false;
    }

    public void PlayDustAnim(Vector3 pos)
    {
        // Reuses the first inactive dust effect from the pool and creates a new one only when all
        // are playing.
        GameObject dropDustAnimation = dropDustAnimationsList.FirstOrDefault(o => !o.activeInHierarchy);
        if (dropDustAnimation == null)
        {
            dropDustAnimation = Instantiate(DropDust, pos, DropDust.transform.localRotation);
            dropDustAnimationsList.Add(dropDustAnimation);
        }
        else
        {
            dropDustAnimation.transform.position = pos;
        }
        dropDustAnimation.SetActive(false);
        dropDustAnimation.SetActive(true);
    }

    private List<GameObject> dropDustAnimationsList = new List<GameObject>();

    public void DigBlock(ref FilledBlockController original, out ItemBehaviour itemInBlock, out GameObject MoveBlock,
        out List<BlockController> updateWhile, out List<BlockController> updateAfter, Direction direction,
        bool destroyImmediate = false, bool isDogDig = true, bool sourceIsGeneration = false)
    {
        // A contained item not flagged to stay in its layer disappears, and for the dog's digs it
        // is picked up if the bag has room. The item is returned in every case.
        itemInBlock = null;
        if (original.ContainObject)
        {
            ItemBehaviour curItem = original.ContainObject.GetComponent<ItemBehaviour>();
            if (curItem != null)
            {
                itemInBlock = original.ContainObject.GetComponent<ItemBehaviour>();
                if (!itemInBlock.setItemLayerWhenDig)
                {
                    itemInBlock.Disappear();
                    if (isDogDig)
                        if (Singleton<BagController>.Instance.IsEnoughSpace())
                        {
                            if (itemInBlock.PickupAndDisableTrigger())
                            {
                            }
                        }
                }
            }
        }
        if (destroyImmediate)
        {
            MoveBlock = null;
        }
        else
        {
            // Without destroyImmediate, a moving copy takes the block's place. The original gets
            // cutoff materials for the direction (Up and Undefined get none) and its renderer is
            // hidden; it is not destroyed here.
            MoveBlock = Instantiate(isDogDig ? BlockMoveSample : BlockMoveEnemySample);
            MoveBlock.transform.position = new Vector3(original.transform.position.x, original.transform.position.y,
                0.0f);
            Material uMaterialUp = null;
            Material uMaterialDown = null;

            switch (direction)
            {
                case Direction.Down:
                    uMaterialUp = DownCutoff;
                    uMaterialDown = GrassDownCutoff;
                    break;
                case Direction.Left:
                    uMaterialUp = LeftCutoff;
                    uMaterialDown = GrassLeftCutoff;
                    break;
                case Direction.Right:
                    uMaterialUp = RightCutoff;
                    uMaterialDown = GrassRightCutoff;
                    break;
            }
            original.SetMaterialForAll(uMaterialUp, uMaterialDown, direction == Direction.Down);

            original.DisableSpriteRenderer();
        }
        // The grid cell becomes empty before the moving copy's borders are switched off.
        DigBlockC(direction, original.Position, out updateWhile, out updateAfter, sourceIsGeneration);
        if (MoveBlock != null)
        {
            MoveBlockBehaviour moveBlockBehaviour = MoveBlock.GetComponent<MoveBlockBehaviour>();
            moveBlockBehaviour.ToggleEmptyBlockBorders(false);
        }
        // For an immediate dig, every neighbour is refreshed now, the change is queued for saving
        // and the original is destroyed.
        if (destroyImmediate)
        {
           UpdateBlocks(updateWhile);
           UpdateBlocks(updateAfter);
            DeleteAndSaveNeightBlocks((int)original.Position.x, (int)Mathf.Abs(original.Position.y), 1, original.Element);
            original.Destroy();
        }
    }

    private bool DinoSpawnCheck(int i, int j, Vector2 dinoPosition, Sprite[] dino, int dinoWidth, int dinoLenght, EmptyBlockController clone)
    {
        // i and j are a column and a grid row. Example: an area at (10, 20) with width 4 gives
        // cell (12, 21) sprite index 1 * 4 + 2 = 6.
        if (i >= dinoPosition.x && i < dinoPosition.x + dinoWidth && j >= dinoPosition.y &&
            j < dinoPosition.y + dinoLenght)
        {
            clone.SetDino(dino[((int) ((j - dinoPosition.y) * dinoWidth + i - dinoPosition.x))]);
            return true;
        }
        return false;
    }
    
    private void DinosCheckAndSpawn()
    {
        DinosCheckAndSpawn(dino1Position, Dino1Width, Dino1Length, Dino1);
        DinosCheckAndSpawn(dino2Position, Dino2Width, Dino2Length, Dino2);
        DinosCheckAndSpawn(dino3Position, Dino3Width, Dino3Length, Dino3);
    }

    /// <summary>
    /// Paints a sprite only on cells of the area that already exist and are empty, which is how
    /// loading restores partly dug dinosaurs.
    /// </summary>
    private void DinosCheckAndSpawn(Vector2 dinoPosition, int dinoWidth, int dinoLenght, Sprite[] dino)
    {
        BlockController nbc = null;
        for (int i = (int) dinoPosition.x; i < (int)dinoPosition.x + dinoWidth; i++)
        {
            for (int j = (int) dinoPosition.y; j < (int) dinoPosition.y + dinoLenght; j++)
            {
                nbc = getBC(i, j);
                if (nbc != null && nbc.IsEmpty)
                {
                    ((EmptyBlockController) nbc).SetDino(dino[(int) ((j - dinoPosition.y) * dinoWidth + (i - dinoPosition.x))]);
                }
            }
        }
    }

    /// <summary>
    /// Any filled cell, admin stones included, means the area is not yet dug out; every area cell
    /// must exist in the grid.
    /// </summary>
    private bool DinoDigoutCheck(Vector2 dinoPosition, int dinoWidth, int dinoLenght)
    {
        for (int i = (int) dinoPosition.x; i < dinoPosition.x + dinoWidth; i++)
        {
            for (int j = (int) dinoPosition.y; j < dinoPosition.y + dinoLenght; j++)
            {
                if (!getBC(i, j).IsEmpty)
                {
                    return false;
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Each corner gets a fill when the two side neighbours and the diagonal neighbour on that side
    /// are all empty. A missing neighbour counts as not empty.
    /// </summary>
    private void SetSpriteForFilledBlock(FilledBlockController blockController)
    {
        Vector2 blockController_pos = blockController.Position;

        BlockController vertical = getBC(blockController_pos + directionVectors[Direction.Up]);
        BlockController horizontal = getBC(blockController_pos + directionVectors[Direction.Left]);
        BlockController diagonal = getBC(blockController_pos + directionVectors[Direction.UpLeft]);
        blockController.SetLeftTopFill(
            vertical != null && vertical.IsEmpty && horizontal != null && horizontal.IsEmpty && diagonal != null &&
            diagonal.IsEmpty);

        vertical = getBC(blockController_pos + directionVectors[Direction.Up]);
        horizontal = getBC(blockController_pos + directionVectors[Direction.Right]);
        diagonal = getBC(blockController_pos + directionVectors[Direction.UpRight]);
        blockController.SetRightTopFill(
            vertical != null && vertical.IsEmpty && horizontal != null && horizontal.IsEmpty && diagonal != null &&
            diagonal.IsEmpty);

        vertical = getBC(blockController_pos + directionVectors[Direction.Down]);
        horizontal = getBC(blockController_pos + directionVectors[Direction.Left]);
        diagonal = getBC(blockController_pos + directionVectors[Direction.DownLeft]);
        blockController.SetLeftBottomFill(
            vertical != null && vertical.IsEmpty && horizontal != null && horizontal.IsEmpty && diagonal != null &&
            diagonal.IsEmpty);

        vertical = getBC(blockController_pos + directionVectors[Direction.Down]);
        horizontal = getBC(blockController_pos + directionVectors[Direction.Right]);
        diagonal = getBC(blockController_pos + directionVectors[Direction.DownRight]);
        blockController.SetRightBottomFill(
            vertical != null && vertical.IsEmpty && horizontal != null && horizontal.IsEmpty && diagonal != null &&
            diagonal.IsEmpty);
    }

    private void SetSpriteForEmptyBlock(EmptyBlockController blockController, bool randomRev = false)
    {
        SpriteFlags flag;
        GetUpdatedSpriteForBlock(blockController, out flag, randomRev);
        try
        {
            // If the flags cannot be applied, the sprite is cleared instead of stopping the
            // caller.
            blockController.SetSprite(flag);
        }
        catch
        {
            blockController.gameObject.SetSprite(null);
        }
    }

    /// <summary>
    /// Sets a flag for each filled orthogonal neighbour, where Top means the row above. A diagonal
    /// Angle flag is set only when both sides next to it are empty. Example: filled left and
    /// upper-right neighbours with empty top and right give Left | Angle1 plus a Rev flag.
    /// </summary>
    public Sprite GetUpdatedSpriteForBlock(EmptyBlockController blockController, out SpriteFlags flags, bool randomRev = false)
    {
        SpriteFlags revFlags = 0;
        SpriteFlags spriteNameFlags = blockController.GetSpriteName().StringToSpriteFlags();

        // Unless a new variant is requested, the Rev flag is taken from the block's current sprite
        // name.
        if (!randomRev)
            revFlags = spriteNameFlags & 
                (SpriteFlags.Rev1 | SpriteFlags.Rev2 | SpriteFlags.Rev3 | SpriteFlags.Rev4);

        flags = 0;

        int x, y;
        getIndex(blockController.Position, out x, out y);

        if (getBC(x - 1, y) && !getBC(x - 1, y).IsEmpty)
            flags |= SpriteFlags.Left;
        if (getBC(x + 1, y) && !getBC(x + 1, y).IsEmpty)
            flags |= SpriteFlags.Right;
        if (getBC(x, y - 1) && !getBC(x, y - 1).IsEmpty)
            flags |= SpriteFlags.Top;
        if (getBC(x, y + 1) && !getBC(x, y + 1).IsEmpty)
            flags |= SpriteFlags.Bottom;
        if ((flags & SpriteFlags.Top) == 0 && (flags & SpriteFlags.Right) == 0 && getBC(x + 1, y - 1) && !getBC(x + 1, y - 1).IsEmpty)
            flags |= SpriteFlags.Angle1;
        if ((flags & SpriteFlags.Top) == 0 && (flags & SpriteFlags.Left) == 0 && getBC(x - 1, y - 1) && !getBC(x - 1, y - 1).IsEmpty)
            flags |= SpriteFlags.Angle2;
        if ((flags & SpriteFlags.Bottom) == 0 && (flags & SpriteFlags.Left) == 0 && getBC(x - 1, y + 1) && !getBC(x - 1, y + 1).IsEmpty)
            flags |= SpriteFlags.Angle3;
        if ((flags & SpriteFlags.Bottom) == 0 && (flags & SpriteFlags.Right) == 0 && getBC(x + 1, y + 1) && !getBC(x + 1, y + 1).IsEmpty)
            flags |= SpriteFlags.Angle4;

        if (revFlags == 0)
            revFlags = (SpriteFlags)((int) SpriteFlags.Rev1 << Random.Range(0, 3));

        flags |= revFlags;

        Sprite tmpSprite;
        // A combination with no sprite yields null, but flags is still returned fully set.
        EmptyBlockSprites.TryGetValue(flags, out tmpSprite);

        return tmpSprite;
    }

    /// <summary>
    /// get neighbour for specific direction
    /// </summary>
    /// <param name="position">position of the object for which we need to find its neighbour</param>
    /// <param name="direction">direction of the neighbour</param>
    /// <returns>the neighbour in the specified direction</returns>
    public BlockController GetNeighbour(Vector2 position, Direction direction)
    {
        return getBC(position + directionVectors[direction]);
    }

    /// <summary>
    /// Takes a world position and converts it with getIndex.
    /// </summary>
    public BlockController getBC(Vector2 position)
    {
        int x, y;
        getIndex(position, out x, out y);
        return Singleton<Map>.Instance.GetBlockController(x, y);
    }
    
    /// <summary>
    /// With valid true, y is a grid row; with false, y is a world y and is negated. Any exception
    /// from the lookup returns null.
    /// </summary>
    public BlockController getBC(int x, int y, bool valid = true)
    {
        try
        {
            return Singleton<Map>.Instance.GetBlockController(x, valid ? y : -y);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Casting truncates toward zero: (3.7, -2.4) gives column 3 and row 2, so positions are
    /// expected at whole numbers.
    /// </summary>
    public static void getIndex(Vector2 position, out int x, out int y)
    {
        x = (int) position.x;
        y = - (int) position.y;
    }
    
    /// <summary>
    /// One entry per column: true while the surface cell exists and is not a top door.
    /// </summary>
    private bool[] topCollidersInfo = new bool[MAP_WIDTH];
    /// <summary>
    /// Reusable colliders, one for each run of solid surface columns, in run order.
    /// </summary>
    private List<BoxCollider2D> topColliders = new List<BoxCollider2D>();

    public void UpdateTopCollidersInfo()
    {
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            BlockController bc = getBC(i, 0);
            topCollidersInfo[i] = bc != null && !bc.IsTopDoor;
        }
        UpdateTopColliders();
    }
    
    private void OnDestroy()
    {
        Instance = null;
    }
    
    private void OnApplicationQuit()
    {
        Instance = null;
    }

    private void UpdateTopColliders()
    {
        // Stops when the first pooled collider has been destroyed, as happens when the scene
        // unloads.
        if (MapController.Instance == null || topColliders == null || topColliders.Count > 0 && topColliders[0] == null)
        {
            return;
        }
        int start = -1;
        int counter = -1;
        for (int i = 0; i < MAP_WIDTH; i++)
        {
            bool colliderState = topCollidersInfo[i];
            if (colliderState)
            {
                BoxCollider2D col;
                // A new run takes the next pooled collider, and one is created when the pool has
                // none left.
                if (start == -1)
                {
                    start = i;
                    if (counter == -1 || topColliders.Count == counter + 1)
                    {
                        counter++;
                        col = CreateCollider();
                        topColliders.Add(col);
                    }
                    else
                    {
                        counter++;
                        col = topColliders[counter];
                    }
                }
                else
                {
                    col = topColliders[counter];
                }
                if (col == null)
                {
                    return;
                }
                if (col != null && !col.enabled)
                {
                    col.enabled = true;
                }
                // Centers the collider over the run so far: a single column 3 sits at x 3 with
                // width 1, and columns 3..6 sit at x 4.5 with width 4.
                col.transform.position = new Vector3(start + 0.5f + (i - start - 1)/2f, 0, 0);
                col.size = new Vector2(i - start + 1, col.size.y);
            }
            else
            {
                start = -1;
            }
        }
        // counter + 1 runs were used, so every later pooled collider is disabled; with no runs all
        // of them are.
        counter++;
        for (int i = counter; i < topColliders.Count; i++)
        {
            if (topColliders[i] != null)
            {
                topColliders[i].enabled = false;
            }
        }
    }

    public bool IsTopCollider(Collider2D collider)
    {
        for (int i = 0; i < topColliders.Count; i++)
        {
            if (topColliders[i] == collider)
            {
                return true;
            }
        }
        return false;
    }

    private BoxCollider2D CreateCollider()
    {
        // A one-cell collider, slightly taller than a cell and raised a little, on layer 9.
        BoxCollider2D col = new GameObject("Top Collider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        col.size = new Vector2(1, 1.12f);
        col.offset = new Vector2(0, 0.06f);
        col.gameObject.layer = 9;
        return col;
    }

    public void UpdateTopCollidersInfo(int x, bool value)
    {
        // Changes one column and rebuilds every run.
        topCollidersInfo[x] = value;
        UpdateTopColliders();
    }

    /// <summary>
    /// positionY is a grid row. Queues the removed filled block's record for deletion, then marks
    /// each top and empty block in the (2r + 1) square as changed; cells outside the grid are
    /// skipped.
    /// </summary>
    public void DeleteAndSaveNeightBlocks(int positionX, int positionY, int radius, DBDataUBlock filledBlockData)
    {
        DBController dbController = Singleton<DBController>.Instance;
        dbController.AddToDeletableList(filledBlockData);
        for (int i = -radius; i <= radius; i++)
        {
            for (int j = -radius; j <= radius; j++)
            {
                if (positionX + i >= 0 && positionX + i < MAP_WIDTH && positionY + j >= 0 && positionY + j <= MAP_HEIGTH)
                {
                    var currentBlock = Singleton<Map>.Instance.GetBlockController(positionX + i, positionY + j);
                    if (currentBlock == null)
                    {
                        // The first missing block ends the whole scan, so later cells in the
                        // square are not marked.
                        return;
                    }
                    if (currentBlock.IsTopDoor)
                    {
                        dbController.AddToChangeList((currentBlock as TopBlockController).Position);
                    }
                    else if (currentBlock.IsEmpty)
                    {
                        dbController.AddToChangeList((currentBlock as EmptyBlockController).Position);
                    }
                }
            }
        }
    }

    public void SaveDino()
    {
        // Writes all three dinosaur records only when a dug flag changed since the last save.
        if (!saveDino)
            return;
        saveDino = false;
        Singleton<DBController>.Instance.AddObject<DBParametrData>(dino1, false);
        Singleton<DBController>.Instance.AddObject<DBParametrData>(dino2, false);
        Singleton<DBController>.Instance.AddObject<DBParametrData>(dino3, false);
    }

    public void SpawnScrolls()
    {
        for (var i = 0; i < layers.Length; i++)
        {
            if (layers[i].scroll != null)
            {
                SpawnScroll(layers[i]);
            }
        }
    }

    /// <summary>
    /// The scroll goes into the first spawnable block of the layer; a layer starting at depth 0
    /// searches from row 1.
    /// </summary>
    private void SpawnScroll(GroundLayer layer)
    {
        List<FilledBlockController> blocksForSpawn = Singleton<ItemsController>.Instance.GetSpawnAbleBlocks(layer.startDepth == 0 ? 1 : layer.startDepth, layer.endDepth, 1f);
        // A null or empty list spawns no scroll.
        if (blocksForSpawn != null)
        {
            if (blocksForSpawn.Any())
            {
                Singleton<ItemsController>.Instance.SpawnUseableItemsInBlock(layer.scroll, blocksForSpawn.FirstOrDefault());
            }
        }
    }
}
