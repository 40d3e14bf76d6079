/*
 * Keeps the registry of live shell, in-cell and line enemies and of dormant in-cell enemies, which
 * exist only as database records plus pooled trigger colliders. Load reads every stored record and
 * dispatches on its type, while NewSave writes the live enemies back and inserts dormant records
 * that have no row yet. Dormant enemies move in and out of the registry through
 * RegisterMonsterInCell, UnregisterMonsterInCell and SpawnInCellEnemy. Line enemies are built in
 * two steps: SaveToBufferLineInfo groups adjacent cells of a row, and LinesBufferFlush turns each
 * group into one line. Other code reaches the controller through Instance, which Awake sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemiesController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is only usable once this component has awakened; a later instance
    /// overwrites it.
    /// </summary>
    public static EnemiesController Instance;

    public GameObject shellEnemyPrefa;
    public GameObject cellEnemyPrefab;
    public GameObject lineEnemyPrefab;

    public Sprite tempLineSprite;
    public AnimationCurve curve;
    public float maxY;
    public float minY;

    public GameObject lineprefab;
    private List<ShellEnemyBehaviour> shellEnemies = new List<ShellEnemyBehaviour>();
    private List<LineEnemyBehaviour> lineEnemies= new List<LineEnemyBehaviour>();
    private List<IncellEnemyBehaviour> cellEnemies= new List<IncellEnemyBehaviour>();
	private List<LineOfLineEnemy> lines = new List<LineOfLineEnemy>();

    /// <summary>
    /// Dormant in-cell enemies kept as data only; UnregisterMonsterInCell and IsEnemyBlock match
    /// against their whole-cell positions.
    /// </summary>
    private List<DBDataEnemy> cellsOfIncellEnemies= new List<DBDataEnemy>();
    /// <summary>
    /// Trigger collider of each dormant record that sits on a filled block; removing a record's
    /// entry returns its collider to the pool below.
    /// </summary>
    private Dictionary<DBDataEnemy, GameObject> cellOfIncellEnemiesColliders = new Dictionary<DBDataEnemy, GameObject>();
    /// <summary>
    /// Pool of deactivated colliders that RegisterMonsterInCell reuses before it creates a new one.
    /// </summary>
    private List<GameObject> cellOfIncellEnemiesCollidersNotEnabled = new List<GameObject>();

    private bool spyDog = false;
    private IVector2 lastPoint;
    private List<IVector2> dogPath = new List<IVector2>();

    /// <summary>
    /// One horizontal run of buffered cells. IsNeighboor is true when some cell is in the same row
    /// and exactly one column away; with cells {(3,5)}, (4,5) matches but (5,5) and (4,6) do not.
    /// </summary>
    private class LineBufferInfo
    {
        public List<IVector2> cells = new List<IVector2>();
        public bool IsNeighboor(IVector2 v)
        {
            return cells.Any(vector2 => vector2.y == v.y && (vector2.x - 1 == v.x || vector2.x + 1 == v.x));
        }
    }
    /// <summary>
    /// Filled by SaveToBufferLineInfo and consumed, then cleared, by LinesBufferFlush.
    /// </summary>
    private List<LineBufferInfo> bufferLines = new List<LineBufferInfo>();

	void Awake () {
        Instance = this;
	}

    //Save into Database
    public void NewSave(bool full)
    {

        int count = -1;
        // Shell and in-cell enemies receive the full flag, while lines save without it.
        foreach (var enemy in shellEnemies)
        {
            count++;
            enemy.Save(full);
        }
        count = -1;
        foreach (var enemy in cellEnemies)
        {
            count++;
            enemy.Save(full);
          
        }
		count = -1;
		foreach (var enemy in lines)
		{
			count++;
			enemy.Save();
          
		}

        // Only entries without a row yet (OID not above 0) are added to the database, so saving
        // twice does not insert the same dormant enemy again.
        for (int i = 0; i < cellsOfIncellEnemies.Count; i++)
        {
            if (cellsOfIncellEnemies[i].OID <= 0)
            {
                DBController.Instance.AddObject<DBDataEnemy>(cellsOfIncellEnemies[i]);
            }
        }

        count = -1;
    }

    public void Load()
    {

        // Each stored record becomes an enemy according to its Type. An unknown type throws
        // ArgumentOutOfRangeException, which stops the loop and leaves the remaining records
        // unloaded.
        foreach (var enemyData in DBController.Instance.GetObjects<DBDataEnemy>())
        {
            switch (enemyData.Type)
            {
                case EnemiesTypes.SHELL:
                    // isLoad is true here, so the shell spawns without blowing up the map around
                    // it.
                    SpawnShellEnemy(new Vector2(enemyData.PositionX, enemyData.PositionY), new Vector2(enemyData.StartPositionX, enemyData.StartPositionY), enemyData.state, enemyData, true);
                    break;
                    case EnemiesTypes.INCELLACTIVE:
                    {
                // The component is registered with its record first and then restores its own
                // state from that record.
                SpawnIncellEnemy(enemyData).Load(enemyData);
                    break;
                }
                case EnemiesTypes.INCELLDIACTIVE:
                    // Dormant enemies come back as data and a collider only, with no enemy object.
                    RegisterMonsterInCell(enemyData);
                    break;
                case EnemiesTypes.LINE:
                    // The line length is stored in FloatValue and truncated by the cast, so 3.9
                    // gives a size of 3.
                    SpawnLine(new Vector2(enemyData.PositionX, enemyData.PositionY), (int)enemyData.FloatValue, enemyData);

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


        }


    }

    /// <summary>
    /// Registers the new component as active and attaches its record; state restoration is left to
    /// the caller.
    /// </summary>
    private IncellEnemyBehaviour SpawnIncellEnemy(DBDataEnemy data)
    {
        var n = Instantiate(cellEnemyPrefab).GetComponent<IncellEnemyBehaviour>();
        cellEnemies.Add(n);
        n.data = data;
        return n;
    }



    



    #region Spawn functions
    

    public void SpawnShellEnemy(Vector2 pos, Vector2 shellPos, EnemyState state, DBDataEnemy data, bool isLoad)
    {
        // Only fresh spawns call ExplodeZone at pos; restoring from the database skips it.
        if (!isLoad)
        {
            MapController.Instance.ExplodeZone(0, pos, false, false, null, false, false, false, true);
        }
        // The body spawns at shellPos, not at pos. Start is called directly so the behaviour is
        // set up before its shell animation is placed at shellPos.
        var b = Instantiate(shellEnemyPrefa, shellPos, shellEnemyPrefa.transform.rotation);
        b.GetComponent<ShellEnemyBehaviour>().data = data;
        shellEnemies.Add(b.GetComponent<ShellEnemyBehaviour>());
        b.GetComponent<ShellEnemyBehaviour>().Start();
            ((ShellEnemyAnimator)b.GetComponent<ShellEnemyBehaviour>().animator).shellAnimation.transform.position = shellPos;
    }

    #endregion

    public void RegisterMonsterInCell(DBDataEnemy data)
    {
        // The casts truncate toward zero (4.7 becomes 4), so stored positions are whole numbers
        // and can be compared for exact equality.
        data.PositionY = (int)data.PositionY;
		data.PositionX = (int)data.PositionX;

        // The record is kept even when no filled block lies under it; in that case it simply gets
        // no collider.
        cellsOfIncellEnemies.Add(data);
        var block = MapController.Instance.getBC(new Vector2(data.PositionX, data.PositionY));
        if (block != null)
        {
            var bc = block as FilledBlockController;
            if (bc != null)
            {
                // Takes a pooled collider if one exists; otherwise it builds a child object with a
                // trigger circle of radius 1 and an EnemyStatsInvoker.
                var collider = cellOfIncellEnemiesCollidersNotEnabled.FirstOrDefault();
                if (collider == null)
                {
                    collider = new GameObject();
                    collider.transform.SetParent(transform);
                    var cldr = collider.AddComponent<CircleCollider2D>();
                    cldr.radius = 1f;
                    cldr.isTrigger = true;
                    collider.AddComponent<EnemyStatsInvoker>();
                }
                else
                {
                    cellOfIncellEnemiesCollidersNotEnabled.Remove(collider);
                }
                // Dictionary.Add throws if the same record object already holds a collider.
                cellOfIncellEnemiesColliders.Add(data, collider);
                collider.SetActive(true);
                // The collider is centred on the block's own position, not on the record's
                // coordinates.
                collider.transform.position = bc.Position;
            }
        }
    }

    public void RegisterMonsterInCell(DBDataEnemy data, IncellEnemyBehaviour enemy)
    {
        // Turns a live in-cell enemy back into a dormant one. The given record is registered, the
        // enemy leaves the active list, its own record is queued for deletion, and its component
        // is destroyed and its object hidden.
        RegisterMonsterInCell(data);
        cellEnemies.Remove(enemy);
        DBController.Instance.AddToDeletableList(enemy.data);
        Destroy(enemy);
        enemy.gameObject.SetActive(false);
    }

	public void UnregisterMonsterInCell(IVector2 pos)
	{
	    // Matches are collected first and removed afterwards, because removing from the list while
	    // the Where query enumerates it would throw.
	    var toUnregister = new List<DBDataEnemy>();
        foreach (var enemy in cellsOfIncellEnemies.Where(enemy => enemy.PositionX == pos.x && enemy.PositionY == pos.y))
        {
            // Each matching record is queued for deletion, and its collider, if any, is
            // deactivated and returned to the pool.
            DBController.Instance.AddToDeletableList(enemy);
            toUnregister.Add(enemy);
            if (cellOfIncellEnemiesColliders.ContainsKey(enemy))
            {
                var collider = cellOfIncellEnemiesColliders[enemy];
                cellOfIncellEnemiesColliders.Remove(enemy);
                cellOfIncellEnemiesCollidersNotEnabled.Add(collider);
                collider.SetActive(false);
            }
        }

        foreach (var dataEnemy in toUnregister)
        {
            cellsOfIncellEnemies.Remove(dataEnemy);
        }
	}

    public void SpawnLine(int y, int xStart, int xEnd, DBDataEnemy data)
    {
        // The bounds are inclusive: xStart 2 and xEnd 5 give a size of 4.
        var size = xEnd - xStart + 1;
       var b =  Instantiate(lineprefab);
        b.transform.SetParent(transform);
        b.GetComponent<LineOfLineEnemy>().Init(size, new Vector2(xStart, y), data);
        lines.Add(b.GetComponent<LineOfLineEnemy>());
        lineEnemies.Add(b.GetComponent<LineOfLineEnemy>().enemy);
    }

    /// <summary>
    /// Used by Load, which already knows the start cell and the length.
    /// </summary>
    public void SpawnLine(Vector2 start, int size, DBDataEnemy data)
    {
        var b = Instantiate(lineprefab);
        b.transform.SetParent(transform);
        b.GetComponent<LineOfLineEnemy>().Init(size, start, data);
        lines.Add(b.GetComponent<LineOfLineEnemy>());
        lineEnemies.Add(b.GetComponent<LineOfLineEnemy>().enemy);
    }

    public bool IsEnemyBlock(Vector2 pos)
    {
        // The position is rounded to a cell, so (2.6, 3.4) checks cell (3,3); only dormant records
        // are searched.
        IVector2 onePos = new IVector2(pos);
        return cellsOfIncellEnemies.Any(enemy => enemy.PositionX == onePos.x && enemy.PositionY == onePos.y);
    }

    public void SetIncellEnemyToBlock(Vector2 pos)
    {
		// Unlike RegisterMonsterInCell, this neither truncates the coordinates nor creates a
		// collider.
		cellsOfIncellEnemies.Add(new DBDataEnemy { Type = EnemiesTypes.INCELLDIACTIVE, PositionX = pos.x, PositionY = pos.y});
    }

    public void SpawnInCellEnemy(Vector2 pos, EnemyState state)
    {
        // Wakes an enemy at pos. A default INCELLACTIVE record is made if the prefab has none, the
        // enemy is added to the active list, dormant records at the rounded cell are unregistered,
        // and then Start and WakeUp run.
        var temp = Instantiate(cellEnemyPrefab).GetComponent<IncellEnemyBehaviour>();
        temp.transform.position = pos;
        if (temp.data == null)
        {
            temp.data = new DBDataEnemy {Type = EnemiesTypes.INCELLACTIVE};
        }
        cellEnemies.Add(temp);
        UnregisterMonsterInCell(new IVector2(pos));
        temp.Start();
        temp.WakeUp();
    }

    public void PutToInactiveIncellEnemy(IncellEnemyBehaviour enemy)
    {
        // Drops the enemy from the active list and queues its record for deletion, but leaves its
        // object in the scene.
        cellEnemies.Remove(enemy);
        DBController.Instance.AddToDeletableList(enemy.data);
    }

    private void Update()
    {
        if (spyDog)
        {
        }
    }

    private void AddPoint(IVector2 v)
    {
    }

    public void SaveToBufferLineInfo(Vector2 pos)
    {
        // The position is rounded and joins the first group that already has a horizontal
        // neighbour of it; otherwise a new group is started. Adding (3,5) then (4,5) gives one
        // group, while (6,5) after them gives a second.
        IVector2 v = new IVector2(pos);
        var lineBufferInfo = bufferLines.FirstOrDefault(info => info.IsNeighboor(v));
        if(lineBufferInfo == null)
        {
            lineBufferInfo = new LineBufferInfo();
            bufferLines.Add(lineBufferInfo);
        }
        lineBufferInfo.cells.Add(v);
    }

    public void LinesBufferFlush()
    {
        foreach(var lineBufferInfo in bufferLines)
        {
            // Groups with no cells produce no line.
            if(lineBufferInfo.cells == null || !lineBufferInfo.cells.Any())
            {
                continue;
            }
            // The row comes from the first cell, since IsNeighboor only joins cells of the same
            // row. For cells 7, 5 and 6, the min/max scan gives startX 5 and endX 7, so the line
            // has 3 cells.
            int startY = lineBufferInfo.cells.FirstOrDefault().y;
            int startX = int.MaxValue;
            int endX = int.MinValue;
            foreach(var cell in lineBufferInfo.cells)
            {
                if(cell.x < startX)
                {
                    startX = cell.x;
                }
                if(cell.x > endX)
                {
                    endX = cell.x;
                }
            }
            // Each line gets its own new LINE record, which has no database row until it is saved.
            SpawnLine(startY, startX, endX, new DBDataEnemy{Type = EnemiesTypes.LINE});
        }
        // Clearing the buffer means the next flush only spawns lines buffered after this one.
        bufferLines.Clear();
    }

    public bool IsBlockDigable(Vector2 position, bool fromDog)
    {
        // Returns true when the cell is already being dug, or is targeted by the other side. A
        // digging shell always counts, and a shell's wanted block also counts when the dog asks
        // (fromDog).
        var shellDigEnemy = shellEnemies.Any(behaviour => (behaviour.state == EnemyState.Dig && (behaviour._digObject.Position == position || (fromDog && behaviour.wantedBlock == position))));
        if (shellDigEnemy)
        {
            return shellDigEnemy;
        }

        // The dog counts only while it has a dig object: either that object is at position, or,
        // for enemy queries, the dog wants that block.
        var dogDig = DogBehaviour.instance._digObject;
        return dogDig != null && (dogDig.Position == position || (!fromDog && DogBehaviour.instance.wantedBlock == position));
    }

    public void OnDogDeath()
    {
        // Shell and in-cell enemies that were following are forced to GoOut; line enemies are not
        // touched.
        foreach (var behaviour in shellEnemies.Where(
    behaviour =>
        behaviour.state == EnemyState.Follow ||
        behaviour.state == EnemyState.FollowToCell)
            )
        {
            behaviour.SetStateForce(EnemyState.GoOut);
        }

        foreach (var behaviour in cellEnemies.Where(
    behaviour => behaviour.state == EnemyState.Follow || behaviour.state == EnemyState.FollowToCell)
            )
        {
            behaviour.SetStateForce(EnemyState.GoOut);
        }
    }

    public void OnKillEnemy(AbstractEnemyBehaviour enemy)
    {
        // Every kill adds one to the KILL_ENEMY achievement progress and queues the enemy's record
        // for deletion before the type-specific cleanup runs.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.KILL_ENEMY, 1);
        DBController.Instance.AddToDeletableList(enemy.data);
        if (enemy as ShellEnemyBehaviour != null)
        {
            shellEnemies.Remove(enemy as ShellEnemyBehaviour);
            // The shell animation is a separate object, so it is destroyed along with the enemy.
            Destroy(((ShellEnemyAnimator)((ShellEnemyBehaviour)enemy).animator).shellAnimation.gameObject);
            Destroy(enemy.gameObject);
        }

        if (enemy as LineEnemyBehaviour != null)
        {
			// A line enemy also removes its line from the registry, and the line's own record is
			// queued before the line object is destroyed.
			lines.Remove(((LineEnemyBehaviour)enemy).line);
			lineEnemies.Remove((LineEnemyBehaviour)enemy);
			DBController.Instance.AddToDeletableList(((LineEnemyBehaviour)enemy).line.data);
			Destroy(((LineEnemyBehaviour)enemy).line.gameObject);
        }

        if (enemy as IncellEnemyBehaviour != null)
        {
            cellEnemies.Remove(enemy as IncellEnemyBehaviour);
            Destroy(enemy.gameObject);
        }
    }

    public Dictionary<Healthable, BlockController> GetActiveEnemiesBlocks()
    {
        // Maps each enemy to the block under it. Shell and in-cell enemies use their rigidbody's
        // world centre of mass, and lines use the line enemy's transform position; Add throws if
        // one enemy appears twice.
        var dict = new Dictionary<Healthable, BlockController>();
        var m = MapController.Instance;
        foreach (var shellEnemyBehaviour in shellEnemies)
        {
            dict.Add(shellEnemyBehaviour, m.getBC(shellEnemyBehaviour.Rigidbody2D.worldCenterOfMass));
        }
        foreach (var lineOfLineEnemy in lines)
        {
			dict.Add(lineOfLineEnemy.enemy, m.getBC(lineOfLineEnemy.enemy.transform.position));
        }
        foreach (var cellEnemy in cellEnemies)
        {
            dict.Add(cellEnemy, m.getBC(cellEnemy.rigidBody.worldCenterOfMass));
        }

        return dict;
    }

    public void OnChangeDogCell()
    {
        // Only shells active in the hierarchy recompute their path, and the ToList snapshot is
        // taken before iterating.
        shellEnemies.Where(behaviour => behaviour.gameObject.activeInHierarchy).ToList().ForEach(behaviour=>
        {
            behaviour.UpdatePath();
        });

        cellEnemies.ForEach(behaviour =>
        {
           // In-cell enemies heading to a cell switch back to Follow and are ticked once right
           // away through FixedUpdate and Update.
           if(behaviour.state == EnemyState.FollowToCell)
           {
               behaviour.state = EnemyState.Follow;
               behaviour.FixedUpdate();
               behaviour.Update();
           }
        });
    }

    public bool HaveEnemiesNearLight(LighterBehaviour lighterBehaviour)
    {
        var lightTrans = lighterBehaviour.transform;
        // Uses strict less-than against maxRange, and Any stops at the first enemy within range.
        return cellEnemies.Any(behaviour => Vector3.Distance(behaviour.transform.position, lightTrans.position) < lighterBehaviour.maxRange)
               || shellEnemies.Any(behaviour => Vector3.Distance(behaviour.transform.position, lightTrans.position) < lighterBehaviour.maxRange)
               || lineEnemies.Any(behaviour => Vector3.Distance(behaviour.transform.position, lightTrans.position) < lighterBehaviour.maxRange);
    }
}
