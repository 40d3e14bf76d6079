/*
 * Drives an enemy that chases the player through the map, retreats to its shell, sleeps and digs
 * through blocks. Follow steers the Rigidbody2D toward a target chosen by GetDogpoint, taking
 * points from a route one by one. FixedUpdate makes the state changes: fleeing from light,
 * switching between flying and grounded, routing around obstacles, or digging into a wall. A dig
 * starts in DigBlock and Dig_Common, its progress is drawn through opacityAction while Follow
 * moves the body, and StopDig ends it once the dig point is reached. Waypoints have positive y
 * mirrored when taken, and Vector2.zero means no waypoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ShellEnemyBehaviour : AbstractEnemyBehaviour
{
    /// <summary>
    /// Velocity magnitude used by Follow; digSpeed replaces it while in the Dig state.
    /// </summary>
    public float speed = 2f;
    public float digSpeed = 0.5f;

    public Rigidbody2D Rigidbody2D;
    /// <summary>
    /// One-shot inspector flags: Update plays the wake-up or sleep animation once and clears the
    /// flag, while dig is just cleared.
    /// </summary>
    public bool wakeUp;
    public bool sleep;
    public bool dig;

    public Direction testDigDirection;

    /// <summary>
    /// Set when no ground lies just below the body. While it is false, Follow drops any upward part
    /// of the chase direction in the Follow state.
    /// </summary>
    private bool flying = false;

    /// <summary>
    /// Seconds since the last pathfinding request, grown in Update while the state is not None.
    /// GetPath recomputes only above 0.5, and the 0.6 start lets the first request through.
    /// </summary>
    private float cachedPathCooldown = 0.6f;

    /// <summary>
    /// FixedUpdate and SetStateForce read PlayerInside on these triggers: AttackTrigger starts an
    /// attack on entering Follow, awakeTrigger a wake-up on entering None.
    /// </summary>
    public EnemyTrigger awakeTrigger;

    /// <summary>
    /// Offset between body and target. Follow computes it as position minus target, then negates it
    /// to point at the target; FixedUpdate reuses the negated value for its angle and wall probes.
    /// </summary>
    private Vector2 raz = Vector2.zero;


    public EnemyTrigger AttackTrigger;

    /// <summary>
    /// Remaining waypoints; UpdateNextPoint moves the first one into _nextPoint.
    /// </summary>
    private List<Vector2> _path = null;
    private Vector2 _nextPoint = Vector2.zero;
    /// <summary>
    /// Body position captured whenever nextPoint is assigned, so CheckPositionBug can tell which
    /// side of the point the walk began on.
    /// </summary>
    private Vector2 startPointBeforeGoPoint;

    /// <summary>
    /// Cell position of a block about to be dug; DigBlock sets it and it is reset to zero once the
    /// dig is set up or abandoned.
    /// </summary>
    public Vector2 wantedBlock = Vector2.zero;


    /// <summary>
    /// Block being dug; MapController.DigBlock may replace it through its ref argument, and StopDig
    /// destroys it.
    /// </summary>
    public FilledBlockController _digObject = null;
    private ItemBehaviour _itemInDigObject = null;
    private GameObject _digMovePart = null;

    /// <summary>
    /// Neighbour lists returned by MapController.DigBlock: the first has its sub-fill driven during
    /// the dig and reset afterwards, the second is refreshed once the moving part is removed.
    /// </summary>
    private List<BlockController> updateWhileList = null;
    private List<BlockController> updateAfterList = null;

    /// <summary>
    /// Progress updater built by DigBlock; Follow runs it on each call while the state is Dig.
    /// </summary>
    Action opacityAction = null;

    MoveBlockBehaviour _digMovePartScript;

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled enemy receives no death events.
        DeathContoller.onDeath += OnDeath;
    }

    private void OnDisable()
    {
        DeathContoller.onDeath -= OnDeath;
    }

    /// <summary>
    /// When the death event fires during a chase or a retreat, the enemy heads back to its shell;
    /// sleeping or digging enemies are left as they are.
    /// </summary>
    void OnDeath()
    {
        if(state == EnemyState.Follow || state == EnemyState.GoOut)
        {
            SetStateForce(EnemyState.GoOut);
        }
        
    }

    public override void Update()
    {

        base.Update();

        // An enemy resting in None keeps its pathfinding cooldown frozen.
        if (state != EnemyState.None)
            cachedPathCooldown += Time.deltaTime;

        if (wakeUp)
        {
            wakeUp = false;
            animator.PlayWakeUpAnim();

        }
        if (sleep)
        {
            sleep = false;
            animator.PlaySleepAnim();
        }

        if (dig)
        {
            dig = false;
        }


        // Debug view: draws the remaining waypoints in red, starting from the current position.
        if (path != null)
        {
            Vector2 rpos = transform.position;
            foreach (var point in path)
            {
                Debug.DrawLine(rpos, point, Color.red);
                rpos = point;
            }
        }
    }

    public override void WakeUp()
    {

        // Near an enemy light the wake-up is refused and counted toward the light achievement
        // instead.
        if (LightController.Instance.IsNearEnemyLight(transform.position))
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
            return;
        }
        base.WakeUp();

    }

    bool CanGo(float upAngle)
    {
        // Grounded when the map layer is hit within 0.3 units straight below the centre of mass.
        bool isCollideGround = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, new Vector3(0, -0.1f), 0.3f, _mapLayerMask).collider != null;
        Debug.DrawRay(Rigidbody2D.worldCenterOfMass, new Vector3(0f, -0.3f));
        return isCollideGround;
    }

    bool MustFlyToNextPoint(Vector2 v)
    {
        // v - Vector2.down is v plus one unit in y, so this asks whether the cell one unit higher
        // is empty.
        return MapController.Instance.getBC(v - Vector2.down).IsEmpty;
    }

    private void StartGounding()
    {
        flying = false;
        animator.PlayIdle(false);
    }

    private void StartFly()
    {
        flying = true;
        animator.PlayIdle(flying);
    }

    public override void Follow()
    {
        // No steering while going to sleep or biting; the velocity is left as it was.
        if (state == EnemyState.GoToSleep || state == EnemyState.Bite)
            return;

        raz = (Vector2)transform.position - GetDogpoint();

        // A cell route that has run out falls back to chasing the player directly.
        if (path != null && path.Any() == false && state == EnemyState.FollowToCell)
            state = EnemyState.Follow;


        if (path != null && path.Any() && state != EnemyState.Dig)
        {
            // Moves to the next waypoint when the body is within 0.1 units of the current one, or
            // has passed it on both axes. A dig keeps its own target.
            if (Mathf.Abs(raz.magnitude) < 0.1f || CheckPositionBug(nextPoint))
            {
                UpdateNextPoint();
                raz = (Vector2)transform.position - GetDogpoint();
            }
        }

        if (state == EnemyState.Follow)
        {
            Debug.DrawLine(transform.position, GetDogpoint());
        }

        if (state == EnemyState.Dig && opacityAction != null)
            opacityAction();
        
        // && binds tighter than ||, so this means arrival within 0.1 units, or, while digging,
        // having passed the point 0.4 below the dug block.
        if(Mathf.Abs(raz.magnitude) < 0.1f || (state == EnemyState.Dig) && CheckPositionBug(_digObject.transform.position + new Vector3(0, -0.4f)))
        {
             // Back at the shell with nothing left in the route: stop and go to sleep.
             if (state == EnemyState.GoOut && path != null && path.Any() == false)
            {
                Rigidbody2D.velocity = Vector2.zero;
                SetStateForce(EnemyState.GoToSleep);
                return;
            }
            else
            if(state == EnemyState.Dig)
            {
                // The dig ends here; StopDig then removes the block and forces Follow again.
                state = EnemyState.Follow;
                StopDig();

            }

        }

        // Flips raz so it points from the body toward the target.
        raz *= -1;

        if (state == EnemyState.Follow) 
        {
            // A grounded chaser cannot rise toward the player. For example, a negated raz of (3,
            // 4) becomes (3, 0), is normalised to (1, 0) and scaled by speed 2 to a velocity of
            // (2, 0).
            if(!flying && raz.y > 0)
                raz.y = 0;
               
        }

        Vector2 vector = raz;
        vector.Normalize();
        vector *= state == EnemyState.Dig ? digSpeed : speed;

        if(Mathf.Abs(vector.x) < 0.1f && vector.x > 0.5f)
        {
            Rigidbody2D.velocity = new Vector2(0f, vector.y);
            return;
        }


        Debug.DrawLine(transform.position, vector + (Vector2)transform.position);
        Rigidbody2D.velocity = vector;
        // The sprite faces left while moving left.
        animator.SetFlip(Rigidbody2D.velocity.x < 0);
    }

    /// <summary>
    /// True once the body has reached or passed nextPoint on both axes, judged against
    /// startPointBeforeGoPoint. For example, starting at x 2 toward x 5, it returns false while x
    /// is below 5. When start and point share a coordinate, the first branch applies, so the body
    /// must be at or below the point on that axis.
    /// </summary>
    bool CheckPositionBug(Vector2 nextPoint)
    {
        if(startPointBeforeGoPoint.x >= nextPoint.x)
            {
                if(transform.position.x > nextPoint.x)
                {
                    return false;
                }
            }
            else
            {
                if(transform.position.x < nextPoint.x)
                {
                    return false;
                }
            }

            if(startPointBeforeGoPoint.y >= nextPoint.y)
            {
                if(transform.position.y > nextPoint.y)
                {
                    return false;
                }
            }
            else
            {
                if(transform.position.y < nextPoint.y)
                {
                    return false;
                }
            }


        return true;
    }

    /// <summary>
    /// Runs one second after FollowToCell begins. If the player is in clear sight, it returns to
    /// the Follow state; otherwise the enemy keeps following cells.
    /// </summary>
    private void ResetFollowCell()
    {
        if (state == EnemyState.FollowToCell && !CheckObtacle())
            SetStateForce(EnemyState.Follow);
    }

    private void FixedUpdate()
    {
        // Light near the body during a chase counts toward two achievements and sends the enemy
        // home.
        if (state == EnemyState.Follow || state == EnemyState.FollowToCell)
        {
            if (LightController.Instance.IsNearEnemyLight(transform.position))
            {
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
                SetStateForce(EnemyState.GoOut);
            }
        }

        if (state == EnemyState.Follow || state == EnemyState.GoOut || state == EnemyState.FollowToCell)
        {
            // Angle between the current chase direction and straight up, handed to CanGo.
            float angle = Vector3.Angle(raz, Vector3.up);

            // A flying enemy lands when ground appears below it; a grounded one starts flying when
            // the ground disappears.
            if (flying)
            {
                if (CanGo(angle)) StartGounding();
            }
            else
                if (!CanGo(angle)) StartFly();

            if (state == EnemyState.Follow)
            {
                // Gives up the chase when the body rises above y -0.6 or the target is 3 units or
                // more away.
                if (transform.position.y >-0.6f ||
                    ((Vector2)transform.position - GetDogpoint()).magnitude >= 3f)
                {
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
                    SetStateForce(EnemyState.GoOut);
                    return;
                }
            }

            // An obstacle means the map blocks one of the three sight rays to the player. The wall
            // is a map block within 0.3 units along raz or along its axis directions.
            bool isObtacle = CheckObtacle();
            BlockController wall = CheckDigableWallOnDirection(raz);

            // Sight is blocked but no wall is close by: try a cell route of at most 15 waypoints
            // to the player.
            if (wall == null && isObtacle && state == EnemyState.Follow)
            {
                // GetPath also stores its result in this.path, so this local and the field are the
                // same list; within the cooldown it returns the route already in use.
                List<Vector2> path = GetPath(transform.position, Singleton<PlayerController>.Instance.transform.position);
                if (path != null && path.Any() && path.Count <= 15)
                {
                    // The player's position closes the route, and any positive y is mirrored to
                    // negative before the first point is taken.
                    path.Add(Singleton<PlayerController>.Instance.transform.position);
                    this.path = path;

                    for(int i = 0; i < path.Count; i++)
                    {
                        if(path[i].y > 0)
                        {
                            path[i] = new Vector2(path[i].x, -path[i].y);
                        }
                    }

                    UpdateNextPoint();


                    SetStateForce(EnemyState.FollowToCell);
                    // The route gets one second before ResetFollowCell reconsiders a direct chase.
                    Invoke("ResetFollowCell", 1f);
                    return;
                }
            }

            // A wall touches the body: prefer a short cell route, or else dig through the wall if
            // it is diggable.
            if (wall != null && state != EnemyState.FollowToCell && state != EnemyState.GoOut)
            {
                //цепляемся за препятствия

                List<Vector2> path = GetPath(transform.position, Singleton<PlayerController>.Instance.transform.position);
                if (path != null && path.Any() && path.Count <= 15)
                {
                    // Here the route ends at GetDogpoint, which in the Follow state is the point
                    // 0.4 below the player.
                    path.Add(GetDogpoint());
                    this.path = path;

                    UpdateNextPoint();
                    // Calls Update directly, so its per-frame work, including the cooldown
                    // increment, runs again within this step.
                    Update();

                    SetStateForce(EnemyState.FollowToCell);
                    Invoke("ResetFollowCell", 1f);
                    return;
                }

                if (!wall.IsDigable) return;

                // Vector from body to wall; its larger component picks the dig side. For example,
                // body (2, -3) and wall (3, -3.2) give (1, -0.2) and a dig to the Right. Walls
                // lying mostly above the body are not dug.
                Vector2 direction = ((Vector2)transform.position - wall.Position) * -1;

                if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                {
                    if (direction.x > 0)
                        DigBlock(Direction.Right, (FilledBlockController)wall);
                    else
                        DigBlock(Direction.Left,(FilledBlockController)wall);
                }
                else
                {
                    if (direction.y < 0)
                        DigBlock(Direction.Down, (FilledBlockController)wall);
                }

                return;
            }
        }

    }



    List<Vector2> GetPath(Vector3 start, Vector3 end, bool withDig = false)
    {
        // At most one pathfinding request per 0.5 accumulated seconds. In between, the current
        // route is returned unchanged, and it may be null.
        if (cachedPathCooldown > 0.5f)
        {
            cachedPathCooldown = 0;
            path = CellPathfind.Instance.GetPath(start, end, withDig);
        }
        return path;
    }


    /// <summary>
    /// Tries three 0.3-unit rays from the centre of mass: along dir, then horizontal by the sign of
    /// dir.x, then vertical by the sign of dir.y. A zero sign counts as right or up. For example,
    /// dir (-0.5, -2) tries that vector, then (-1, 0), then (0, -1).
    /// </summary>
    public BlockController CheckDigableWallOnDirection(Vector2 dir, float distance = 0.3f)
    {
        Collider2D otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, dir, distance, _mapLayerMask).collider;
        if (otherObject == null)
        {
            Vector2 r = new Vector2(dir.x, dir.y);
            r.y = 0;
            if (r.x < 0) r.x = -1; else r.x = 1;
            otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, r, distance, _mapLayerMask).collider;
        }

        if(otherObject == null)
        {
            Vector2 u = new Vector2(dir.x, dir.y);
            u.x = 0;
            if(u.y < 0) u.y = -1; else u.y = 1;
            otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, u, distance, _mapLayerMask).collider;
        }

        if (otherObject == null)
            return null;


        // Returns null when the hit collider carries no BlockController.
        return otherObject.GetComponent<BlockController>();
    }

    public bool CheckObtacle()
    {
        // The sight target is 0.4 below the player, and each ray spans the full distance to it.
        // For example, a centre at (0, 0) and a player at (3, 1) aim the rays at (3, 0.6), (3,
        // 0.8) and (3, 0.4).
        Vector2 raz = Rigidbody2D.worldCenterOfMass - (Vector2)(Singleton<PlayerController>.Instance.transform.position + new Vector3(0, -0.4f));
        Collider2D otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass,
                                                   -raz, raz.magnitude,
                                                   _mapLayerMask).collider;

        if (otherObject != null)
            return true;


        // Lowering raz.y raises -raz.y, so this ray aims 0.2 above the target; the later +0.4 puts
        // the third ray 0.2 below it.
        raz.y -= 0.2f;
        otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass,
                                       -raz, raz.magnitude,
                                       _mapLayerMask).collider;

        if (otherObject != null)
            return true;

        raz.y += 0.4f;
        otherObject = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass,
                                       -raz, raz.magnitude,
                                       _mapLayerMask).collider;

        if (otherObject != null)
            return true;

        return false;
    }

    /// <summary>
    /// Picks the point Follow steers to. While digging it is 0.4 below the dug block; in Follow, or
    /// with no waypoint, it is 0.4 below the player; otherwise it is the current waypoint.
    /// </summary>
    Vector2 GetDogpoint()
    {
        if(state == EnemyState.Dig)
        {
            try
            {
                return _digObject.transform.position + new Vector3(0f, -0.4f);
            }
            catch(Exception e)
            {
                // A missing dig block drops the enemy back to Follow before the error is rethrown
                // with a Dig tag.
                SetStateForce(EnemyState.Follow);
                throw new NullReferenceException(e.Message + "Dig");
                
            }
             
        }

        // Vector2.zero stands for no waypoint, so a waypoint exactly at the origin is treated as
        // none.
        if (nextPoint == Vector2.zero || state == EnemyState.Follow)
        {
            try
            {   
                return Singleton<PlayerController>.Instance.transform.position + new Vector3(0, -0.4f);

            }
            catch(Exception e)
            {
                 throw new NullReferenceException(e.Message + "Dog");
            }
            
        }
        else return nextPoint;
    }


    public override void Save(bool full)
    {
        // A partial save is skipped while both the stored state and the current state are None.
        if (!full && (data.state == EnemyState.None && state == EnemyState.None)) return;
        data.state = state;
        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;

        if (full)
        {
            // Only a full save records the shell animation position, which GoOut later uses as the
            // way home.
            data.StartPositionX = ((ShellEnemyAnimator)animator).shellAnimation.transform.position.x;
            data.StartPositionY = ((ShellEnemyAnimator)animator).shellAnimation.transform.position.y;
        }

        DBController.Instance.AddObject<DBDataEnemy>(data);
    }

    public override void SetStateForce(EnemyState state)
    {
        base.SetStateForce(state);

        // Going out routes the body to its shell, then appends the shell position with y negated.
        // UpdateNextPoint flips positive y back, so a shell at y -5 is stored as 5 and reached at
        // -5.
        if (state == EnemyState.GoOut)
        {
            GoToCell(((ShellEnemyAnimator)animator).shellAnimation.transform.position);

            Vector2 p = ((ShellEnemyAnimator)animator).shellAnimation.transform.position;
            p.y *= -1;
            path.Add(p);

            // The body is kinematic for the walk home, so it follows its velocity without gravity.
            Rigidbody2D.isKinematic = true;
        }

        if (state == EnemyState.GoToSleep)
        {
            Rigidbody2D.velocity = Vector2.zero;
            animator.PlaySleepAnim();
        }

        if (state == EnemyState.Follow)
        {
            // Flying if no map block lies within one unit below the centre of mass.
            flying = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, new Vector3(0, -1f), 1f, _mapLayerMask).collider == null;

            animator.PlayIdle(flying);
            Rigidbody2D.isKinematic = false;

            if (AttackTrigger.PlayerInside)
                Attack();

        }

        // At rest with the player still inside the awake trigger: wake again after 0.1 seconds.
        if (state == EnemyState.None && awakeTrigger.PlayerInside)
        {
            Invoke("WakeUp", 0.1f);
        }

    }

    List<Vector2> path
    {
        get { return _path; }
        set { _path = value; }
    }

    Vector2 nextPoint
    {
        get { return _nextPoint; }
        // Each new waypoint resets the reference start used by CheckPositionBug.
        set
        {
            SaveStartPointBeforeGoPoint();
            _nextPoint = value;
        }
    }

    void SaveStartPointBeforeGoPoint()
    {
        startPointBeforeGoPoint = transform.position;
    }

    /// <summary>
    /// Pops the first waypoint into nextPoint, or sets zero when none remain. Positive y is
    /// mirrored, so (4, 7) becomes (4, -7). Failures are rethrown as NullReferenceException tagged
    /// Any, path or remove.
    /// </summary>
    void UpdateNextPoint()
    {
        try
        {
            if (path == null || path.Any() == false)
            {
                nextPoint = Vector2.zero;
                return;
            }
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "Any");
        }

        try
        {
            nextPoint = path[0];
            if(nextPoint.y > 0)
            {
                nextPoint = new Vector2(nextPoint.x, nextPoint.y * -1);
            }
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "path");
        }

        try
        {
            path.RemoveAt(0);
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "remove");
        }
    }

    /// <summary>
    /// Replaces the route with a non-digging cell path to v, or with an empty list when pathfinding
    /// returns null, so later Add and Any calls have a list to work on.
    /// </summary>
    public virtual void GoToCell(Vector2 v)
    {
        path = CellPathfind.Instance.GetPath(transform.position, v, false);

        if (path == null)
            path = new List<Vector2>();

        UpdateNextPoint();

        Rigidbody2D.isKinematic = true;

    }

    private void StopDig()
    {
        DBDataUBlock element = null;
        // Grid cell built from absolute, truncated coordinates before the block is destroyed; for
        // example, (4.0, -7.0) gives (4, 7).
        Vector2D pos = _digObject == null ? null : new Vector2D((int)Mathf.Abs(_digObject.Position.x), (int)Mathf.Abs(_digObject.Position.y));


        if (_digObject)
        {
            // A contained item in the Disappeared or Free state is released from the block before
            // the block goes.
            if (_digObject.IsContainItem && _digObject.ContainType == ContainObjectType.Item && _digObject.ContainObject)
            {
                ItemBehaviour item = _digObject.ContainObject.GetComponent<ItemBehaviour>();

                if (item.state == ItemBehaviour.ItemState.Disappeared || item.state == ItemBehaviour.ItemState.Free)
                    item.SetIsContainedFalse(true, false);
            }

            element = _digObject.Element;


            // A block that holds an enemy releases it straight into the Follow state.
            if (EnemiesController.Instance.IsEnemyBlock(_digObject.Position))
            {
                EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
            }
          
            _digObject.Destroy();


        }

        // Removes the moving dig visual and refreshes neighbours before physics and state are
        // restored.
        AutoMove_MovePartCheck();

        BlockController c1 = MapController.Instance.getBC(transform.position);
        // A top door cell under the body gets its hole sprite refreshed.
        if (c1 != null && c1.IsTopDoor)
            ((TopBlockController)c1).UpdateHoleSprite();

        Rigidbody2D.isKinematic = false;
        SetStateForce(EnemyState.Follow);
        animator.DisableDigAnim();

        // Neighbours are deleted and saved last, using the cell and element captured before the
        // block was destroyed.
        MapController.Instance.DeleteAndSaveNeightBlocks(pos.x, pos.y, 1, element);

    }



    /// <summary>
    /// Ends the dig visual. It notifies and destroys the moving part, then refreshes the
    /// after-list. From the while-list it refreshes just the blocks that are now empty, then clears
    /// sub-fill on all of them. Returns at once when no moving part exists.
    /// </summary>
    public void AutoMove_MovePartCheck()
    {
        if (_digMovePart == null) return;


        _digMovePartScript.OnForceDestroy();

        Destroy(_digMovePart);

        _digMovePart = null;
        _digMovePartScript = null;

        if (updateAfterList != null)
            MapController.Instance.UpdateBlocks(updateAfterList);

        if (updateWhileList != null)
        {
            List<BlockController> newUpdateWhileList = new List<BlockController>();
            
            foreach( BlockController b in updateWhileList)
            {
                if(b.IsEmpty)
                    newUpdateWhileList.Add(b);
            }

            MapController.Instance.UpdateBlocks(newUpdateWhileList);

            foreach (BlockController b in updateWhileList)
                b.UnsetSubFill();
        }
    }




    /// <summary>
    /// Progress is totalMove minus the remaining distance |moveToPosition - currentPosition|,
    /// scaled by totalMoveK; the neighbours get the remaining distance. For example, with total 1,
    /// target 5 and current 4.3, the part gets 0.3 and each sub-fill gets 0.7.
    /// </summary>
    private void AutoMove_DigOpacity(float totalMove, float moveToPosition, float currentPosition, float totalMoveK)
    {
        float cmove = Mathf.Abs(moveToPosition - currentPosition) * totalMoveK;

        _digMovePartScript.SetMoveBlockValue((totalMove - Mathf.Abs(moveToPosition - currentPosition)) * totalMoveK);
        if (updateWhileList != null)
            foreach (BlockController u in updateWhileList)
                u.UpdateSubFill(cmove);
    }


    /// <summary>
    /// Starts a dig toward Left, Right or Down. Any other direction does nothing beyond making the
    /// body non-kinematic.
    /// </summary>
    public void DigBlock(Direction direction, FilledBlockController block)
    {
        Rigidbody2D.isKinematic = false;
        Vector3 vector = Vector3.zero;

        switch (direction)
        {
            case Direction.Up: break;
            case Direction.Down: vector = Vector3.down; break;
            case Direction.Left: vector = Vector3.left; break;
            case Direction.Right: vector = Vector3.right; break;
            case Direction.UpLeft: break;
            case Direction.UpRight: break;
            case Direction.DownLeft: break;
            case Direction.DownRight: break;
            case Direction.Undefined: break;
        }


        if (direction == Direction.Right || direction == Direction.Left)
        {

            Vector3 saveAllPos = transform.position;
            saveAllPos.y = Mathf.RoundToInt(saveAllPos.y);
            saveAllPos.x = Mathf.RoundToInt(saveAllPos.x);

            // wantedBlock holds the block position while IsBlockDigable is asked. A true answer
            // abandons the dig, clears wantedBlock and makes the body kinematic.
            wantedBlock = block.Position;
            if (EnemiesController.Instance.IsBlockDigable(block.Position, false))
            {
                wantedBlock = Vector2.zero;
                Rigidbody2D.isKinematic = true;
                return;
            }

            wantedBlock = block.Position;

            _digObject = block;
            if (_digObject)
            {
                if (_digObject.IsDigable)
                {
                    Dig_Common(direction);

                    // The target column is the rounded next x. For example, at x 3.4 digging right
                    // it is 4, so progress starts at 0.4.
                    float pos = direction == Direction.Right ? Mathf.Round(transform.position.x + 1) : Mathf.Round(transform.position.x - 1);

                    // The lambda reads transform.position.x on every call, so progress follows the
                    // body as Follow moves it.
                    opacityAction = () => AutoMove_DigOpacity(1, pos, transform.position.x, 1);
                }
            }

        }
        else
        if (direction == Direction.Down)
        {
            wantedBlock = block.Position;
            if (EnemiesController.Instance.IsBlockDigable(block.Position, false))
            {
                wantedBlock = Vector2.zero;
                Rigidbody2D.isKinematic = true;
                return;
            }

            wantedBlock = block.Position;
            _digObject = block;
            if (_digObject)
            {
                if (_digObject.IsDigable)
                {
                    Dig_Common(Direction.Down);

                    // Progress is measured to the cell below, on y.
                    float pos = transform.position.y - 1;

                    // Unlike the sideways case, this target is not rounded.
                    opacityAction = () => AutoMove_DigOpacity(1, pos, transform.position.y, 1);

                }
            }

        }

    }


    /// <summary>
    /// Sets up a dig: animation, Dig state, kinematic body and a nextPoint one unit along the
    /// direction. It then asks MapController to carve the block and shapes the moving part and its
    /// borders from the neighbour blocks.
    /// </summary>
    private void Dig_Common(Direction direction)
    {
        // The first flag is true for sideways digs and false for Down.
        animator.PlayDig(direction != Direction.Down, false);

        SetStateForce(EnemyState.Dig);

        Rigidbody2D.isKinematic = true;

        switch (direction)
        {
            case Direction.Up: break;
            case Direction.Down: nextPoint = transform.position - Vector3.up; break;
            case Direction.Left: nextPoint = transform.position - Vector3.right; break;
            case Direction.Right: nextPoint = transform.position + Vector3.right; break;
            case Direction.UpLeft: break;
            case Direction.UpRight: break;
            case Direction.DownLeft: break;
            case Direction.DownRight: break;
            case Direction.Undefined: break;
        }

        // Fills the dig fields and may replace _digObject through ref; the moving part it returns
        // must carry a MoveBlockBehaviour.
        Singleton<MapController>.Instance.DigBlock(ref _digObject, out _itemInDigObject, out _digMovePart, out updateWhileList, out updateAfterList, direction);
        _digMovePartScript = _digMovePart.GetComponent<MoveBlockBehaviour>();

        // Down rotates the moving part and Left mirrors it; Right uses it as is.
        switch (direction)
        {
            case Direction.Down: _digMovePartScript.SetRotation(-1); break;
            case Direction.Left: _digMovePartScript.SetScaleX(-1); break;
        }

        // Each empty neighbour's offset from the moving part picks an anti-cutoff side. A
        // horizontal offset over 0.1 wins, with negative x giving bottom and positive x giving
        // top; otherwise positive y gives top and negative y bottom. Neighbours within 0.1 on both
        // axes change nothing.
        foreach (BlockController bc in updateWhileList)
        {
            if (!bc.IsEmpty)
            {
                continue;
            }

            float x = bc.transform.position.x - _digMovePart.transform.position.x;
            float y = bc.transform.position.y - _digMovePart.transform.position.y;

            bool isX = Mathf.Abs(x) > 0.1f;
            bool isY = Mathf.Abs(y) > 0.1f;

            if (isX)
            {
                if (x < 0)
                {
                    _digMovePartScript.SetAntiCutoffBottom();
                }
                else
                {
                    _digMovePartScript.SetAntiCutoffTop();
                }
            }
            else if (isY)
            {
                if (y > 0)
                {
                    _digMovePartScript.SetAntiCutoffTop();
                }
                else
                {
                    _digMovePartScript.SetAntiCutoffBottom();
                }
            }
        }

        MapController map = MapController.Instance;
        switch (direction)
        {
            case Direction.Down:

                // sideBlock is the side neighbour and cornerBlock the one above it; they decide
                // inner borders and which top corners are filled.
                BlockController sideBlock = map.getBC((_digObject.Position - Vector2.right));
                BlockController cornerBlock = map.getBC((_digObject.Position + new Vector2(-1, 1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!cornerBlock.IsEmpty)
                        _digMovePartScript.SetTopLeftInnerBorder();

                // An empty or missing left neighbour clears this block's left top fill. A filled
                // left neighbour with an empty or missing corner above it has its own right top
                // fill cleared.
                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetLeftTopFill(false);

                if (sideBlock != null && !sideBlock.IsEmpty)
                    if (cornerBlock == null || cornerBlock.IsEmpty)
                        ((FilledBlockController)sideBlock).SetRightTopFill(false);


                sideBlock = map.getBC((_digObject.Position + Vector2.right));
                cornerBlock = map.getBC((_digObject.Position + new Vector2(1, 1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!sideBlock.IsEmpty && !cornerBlock.IsEmpty)
                        _digMovePartScript.SetTopRightInnerBorder();

                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetRightTopFill(false);

                if (sideBlock != null && !sideBlock.IsEmpty)
                    if (cornerBlock == null || cornerBlock.IsEmpty)
                        ((FilledBlockController)sideBlock).SetLeftTopFill(false);

                break;
            case Direction.Left:

                // Digging left checks the cells above and below, with the corners to the right of
                // them.
                sideBlock = map.getBC((_digObject.Position + Vector2.up));
                cornerBlock = map.getBC((_digObject.Position + new Vector2(1, 1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!sideBlock.IsEmpty && !cornerBlock.IsEmpty)
                        _digMovePartScript.SetLeftTopInnerBorder();

                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetRightTopFill(false);

                sideBlock = map.getBC((_digObject.Position - Vector2.up));
                cornerBlock = map.getBC((_digObject.Position + new Vector2(1, -1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!sideBlock.IsEmpty && !cornerBlock.IsEmpty)
                        _digMovePartScript.SetLeftBottomInnerBorder();

                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetRightBottomFill(false);

                break;
            case Direction.Right:


                // Digging right checks the cells above and below, with the corners to the left of
                // them.
                sideBlock = map.getBC((_digObject.Position + Vector2.up));
                cornerBlock = map.getBC((_digObject.Position + new Vector2(-1, 1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!sideBlock.IsEmpty && !cornerBlock.IsEmpty)
                        _digMovePartScript.SetLeftTopInnerBorder();

                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetLeftTopFill(false);

                sideBlock = map.getBC((_digObject.Position - Vector2.up));
                cornerBlock = map.getBC((_digObject.Position + new Vector2(-1, -1)));

                if (sideBlock != null && cornerBlock != null)
                    if (!sideBlock.IsEmpty && !cornerBlock.IsEmpty)
                        _digMovePartScript.SetLeftBottomInnerBorder();

                if (sideBlock == null || sideBlock.IsEmpty)
                    _digObject.SetLeftTopFill(false);

                break;

        }

        // Setup is done, so wantedBlock returns to zero, its none value.
        wantedBlock = Vector2.zero;
    }



    public void SetStateLoad(EnemyState enemyState)
    {

    }


    public override bool isFlying()
    {
        return flying;
    }


    /// <summary>
    /// Forces a fresh decision: a FollowToCell enemy drops to Follow, and FixedUpdate runs at once
    /// to pick a route or dig again.
    /// </summary>
    public void UpdatePath()
    {
        if (state == EnemyState.FollowToCell)
        {
            state = EnemyState.Follow;
            FixedUpdate();
        }

    }
}
