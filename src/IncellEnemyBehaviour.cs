/*
 * Controls an enemy that chases the player from its wake-up spot and later travels back.
 * FixedUpdate reacts to light, tracks ground contact and distance travelled, and when the player
 * is out of sight it switches from direct Follow to FollowToCell along a pathfinder route. Follow
 * turns the current target, either the player or the next path node, into a rigidbody velocity.
 * GoOut routes back towards wakeUpPoint and either digs in at the last node or goes to sleep. Path
 * nodes are consumed from the front by UpdateNextPoint, and state, wake-up point and distance are
 * saved and reloaded.
 */
using System;
using System.Linq;
using UnityEngine;

public class IncellEnemyBehaviour : AbstractEnemyBehaviour
{
    public EnemyTrigger attackTrigger;
    public Rigidbody2D rigidBody;

    public float speed;
    Vector2 _nextPoint;

    /// <summary>
    /// Every assignment first records the current position as the start of the new leg, which
    /// CheckPositionBug uses to tell whether the node was overshot.
    /// </summary>
    private Vector2 nextPoint
    {
        get { return _nextPoint; }
        set
        {
            SaveStartPointBeforeGoPoint();
            _nextPoint = value;
        }
    }

    /// <summary>
    /// Seconds since the last pathfinder query. It starts above GetPath's 0.5 threshold, so the
    /// first request is served at once.
    /// </summary>
    float cachedPathCooldown = 0.6f;
    /// <summary>
    /// Set in WakeUp and used as the destination when GoOut plans its route back.
    /// </summary>
    Vector2 wakeUpPoint;
    Vector2 startPointBeforeGoPoint;
    bool flying;
    Vector2 lastPoint;
    /// <summary>
    /// Travel accumulated since entering Follow; it is summed in FixedUpdate and saved as
    /// FloatValue.
    /// </summary>
    float distance;
    bool roundObstacle;
    /// <summary>
    /// Offset between the enemy and its target. After Follow it points towards the target, and
    /// FixedUpdate reuses it as the movement direction.
    /// </summary>
    public Vector2 raz;
    /// <summary>
    /// Route nodes still to visit, consumed from the front; any node with positive y is flipped so
    /// every node has y &lt;= 0.
    /// </summary>
    System.Collections.Generic.List<Vector2> path;

    private void SaveStartPointBeforeGoPoint()
    {
        startPointBeforeGoPoint = transform.position;
    }

    public override void WakeUp()
    {
        wakeUpPoint = transform.position;
        animator.DelayableWakeup();
    }

    /// <summary>
    /// Runs one second after FollowToCell starts, through Invoke. It returns to direct chase only
    /// if the player is in clear sight by then.
    /// </summary>
    void ResetFollowCell()
    {
        if (state == EnemyState.FollowToCell
            && !CheckObtacle()
            )
            SetStateForce(EnemyState.Follow);
    }

    public override void Follow()
    {
        raz = (Vector2)transform.position - GetDogpoint();

        // An exhausted route ends FollowToCell. The state is assigned directly, so the Follow
        // reset in SetStateForce does not run.
        if (path != null
            && !path.Any()
            && state == EnemyState.FollowToCell
            )
        {
            state = EnemyState.Follow;
        }

        // A node counts as reached within 0.1. The next node is then taken, except when GoOut is
        // down to its final node, which is handled below.
        if (path != null
            && path.Any()
            && Mathf.Abs(raz.magnitude) < 0.1f
            && state != EnemyState.Dig)
        {
            if (path.Count != 1 || state != EnemyState.GoOut)
            {
                UpdateNextPoint();
                raz = (Vector2)transform.position - GetDogpoint();
            }

            // The final GoOut node counts as reached when the enemy is close to it or
            // CheckPositionBug shows it was passed. The node is then popped, which empties the
            // path. A digable block there starts digging; otherwise GoOut is forced again, which
            // replans the route from wakeUpPoint. This block can run in the same call, right after
            // the step above has cut the path to one node.
            if (state == EnemyState.GoOut && path.Count == 1)
            {
                if (Mathf.Abs(raz.magnitude) < 0.1f || CheckPositionBug())
                {
                    UpdateNextPoint();


                    if (MapController.Instance.getBC(nextPoint).IsDigable)
                    {
                        DigInside(nextPoint);
                    }
                    else
                    {
						SetStateForce(EnemyState.GoOut);
						AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
					}
                }
            }
        }

        // Arrival with an empty path, or none when no digable block was reached, ends the trip out;
        // velocity is cleared so the kinematic body does not keep drifting.
        if (Mathf.Abs(raz.magnitude) < 0.01f && state == EnemyState.GoOut && (path == null || !path.Any()))
        {
            rigidBody.velocity = Vector2.zero;
            SetStateForce(EnemyState.GoToSleep);
            return;
        }

        // raz held position minus target; negated, it points from the enemy to the target.
        raz *= -1;

        if (state == EnemyState.Follow)
        {
            float dist = ((Vector2)transform.position - GetDogpoint()).magnitude;

            // The chase is dropped when the enemy rises above y -0.6 or is 3 units or more from
            // the aim point. Example: 3.2 away at y -2 gives up; 1.0 away at y -1 keeps chasing.
            if (transform.position.y > -0.6f || dist >= 3)
            {
                SetStateForce(EnemyState.GoOut);
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
                return;
            }

        }

        if (state == EnemyState.Follow)
        {
            if (!flying)
            {
                // A grounded enemy cannot move upward. Only its horizontal and downward components
                // remain.
                if (raz.y > 0)
                {
                    raz.y = 0;
                }
            }


        }

        // Normalized so that speed alone sets the magnitude; a zero offset stays zero.
        raz.Normalize();

        raz *= speed;

        rigidBody.velocity = raz;

        animator.SetFlip(rigidBody.velocity.x < 0);

    }
    void OnEnable()
    {
        DeathContoller.onDeath += OnDeath;
    }

    void OnDisable()
    {
        DeathContoller.onDeath -= OnDeath;
    }

    /// <summary>
    /// On the onDeath event, a chasing or returning enemy is forced into GoOut, which replans its
    /// route to wakeUpPoint.
    /// </summary>
    void OnDeath()
    {
        if (state == EnemyState.Follow || state == EnemyState.GoOut)
        {
            SetStateForce(EnemyState.GoOut);
        }
    }

    /// <summary>
    /// True once the enemy has reached or passed nextPoint on both axes, judged by the leg's
    /// direction from startPointBeforeGoPoint. Example: on a leg from x 5 to x 2, the x test passes
    /// once position.x &lt;= 2; on a leg from y -4 to y -1, the y test passes once position.y &gt;=
    /// -1. When the start and target coordinates are equal, the code treats that axis as
    /// decreasing.
    /// </summary>
    bool CheckPositionBug()
    {
        if (startPointBeforeGoPoint.x >= nextPoint.x)
        {
            if (transform.position.x > nextPoint.x)
                return false;

        }
        else if (transform.position.x < nextPoint.x)
            return false;

        if (startPointBeforeGoPoint.y >= nextPoint.y)
        {
            if (transform.position.y > nextPoint.y)
                return false;
        }
        else if (transform.position.y < nextPoint.y)
            return false;

        return true;
    }

    /// <summary>
    /// Casts three map-layer rays from the centre of mass, aimed 0.4, 0.2 and 0.6 below the
    /// player's position. Each ray is as long as the distance to its aim point, and any hit means
    /// the line of sight is blocked.
    /// </summary>
    public bool CheckObtacle()
    {
        Vector2 raz = rigidBody.worldCenterOfMass - (Vector2)(PlayerController.Instance.transform.position + new Vector3(0, -0.4f));

        Debug.DrawRay(rigidBody.worldCenterOfMass, -raz);

        Collider2D col = Physics2D.Raycast(rigidBody.worldCenterOfMass, -raz, raz.magnitude, _mapLayerMask).collider;
        if (col != null)
        {
            return true;
        }

        raz.y -= 0.2f;

        Debug.DrawRay(rigidBody.worldCenterOfMass, -raz);

        col = Physics2D.Raycast(rigidBody.worldCenterOfMass, -raz, raz.magnitude, _mapLayerMask).collider;
        if (col != null)
        {
            return true;
        }

        raz.y += 0.4f;

        Debug.DrawRay(rigidBody.worldCenterOfMass, -raz);

        col = Physics2D.Raycast(rigidBody.worldCenterOfMass, -raz, raz.magnitude, _mapLayerMask).collider;
        if (col != null)
        {
            return true;
        }


        return false;
    }

    public void FixedUpdate()
    {
        if (state == EnemyState.Follow || state == EnemyState.FollowToCell)
        {
            // Nearby light or the frighten buff sends a chasing enemy home and adds two
            // achievement events.
            if (LightController.Instance.IsNearEnemyLight(transform.position) || BuffController.Instance.CanFrightenBlueEnemy())
            {
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
				AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
				SetStateForce(EnemyState.GoOut);
            }
        }

        if (state == EnemyState.Follow || state == EnemyState.FollowToCell || state == EnemyState.GoOut)
        {

            float upAngle = Vector3.Angle(raz, Vector3.up);

            // Distance grows by the displacement since the previous physics step.
            distance += Mathf.Abs(((Vector2)transform.position - lastPoint).magnitude);
            lastPoint = transform.position;
            // flying follows ground contact: it switches off when CanGo finds map below and on
            // when it finds none, and the idle animation is swapped each time.
            if (flying)
            {
                if (CanGo(upAngle))
                {
                    StartGounding();
                }
            }
            else
            {
                if (!CanGo(upAngle))
                {
                    StartFly();
                }
            }

            if (state == EnemyState.Follow)
            {
                bool obstacle = CheckObtacle();
                var block = CheckDigableWallOnDirection(raz);

                // If no map collider with a BlockController lies within 0.3 along the move
                // direction, but the player is out of sight, a route is requested. GetPath also
                // stores its result in path, so p and path are the same list. During the cooldown,
                // GetPath returns the current path unchanged.
                if (block == null)
                {
                    if (obstacle && state == EnemyState.Follow)
                    {
                        var p = GetPath(transform.position, PlayerController.Instance.transform.position, false);

                        // Routes of more than 15 nodes are ignored, and the direct chase goes on.
                        // Otherwise the player's position is appended as the last node and
                        // positive y values are flipped. The first node then becomes the target,
                        // and ResetFollowCell is scheduled for one second later.
                        if (p != null && p.Any() && p.Count <= 15)
                        {
                            p.Add(PlayerController.Instance.transform.position);

                            path = p;
                            for (int i = 0; i < path.Count; i++)
                            {
                                if (path[i].y > 0)
                                {
                                    path[i] = new Vector2(path[i].x, -path[i].y);
                                }
                            }

                            UpdateNextPoint();
                            SetStateForce(EnemyState.FollowToCell);
                            Invoke("ResetFollowCell", 1);
                            return;

                        }

                    }

                }

            }
        }
    }


    /// <summary>
    /// Casts 0.3 units along dir, then along the horizontal sign of dir, then along a vertical
    /// axis, stopping at the first map hit. Returns null when all three casts miss or the hit
    /// object has no BlockController.
    /// </summary>
    public BlockController CheckDigableWallOnDirection(Vector2 dir)
    {
        Collider2D col = Physics2D.Raycast(rigidBody.worldCenterOfMass,dir,0.3f, _mapLayerMask).collider;
        if (col == null)
        {
            dir.y = 0;

            if (dir.x < 0) dir.x = -1;
            else dir.x = 1;
            col = Physics2D.Raycast(rigidBody.worldCenterOfMass, dir, 0.3f, _mapLayerMask).collider;
        }


        if (col == null)
        {
            dir.x = 0;

            if (dir.y < 0) dir.y = -1;
            else dir.y = 1;
            col = Physics2D.Raycast(rigidBody.worldCenterOfMass, dir, 0.3f, _mapLayerMask).collider;
        }

        if (col == null)
        {
            return null;
        }

        return col.GetComponent<BlockController>();
    }

    /// <summary>
    /// Stores the wake-up point as StartPosition and the travelled distance as FloatValue, next to
    /// the state and position.
    /// </summary>
    public override void Save(bool full)
    {
        data.state = state;
        data.StartPositionX = wakeUpPoint.x;
        data.StartPositionY = wakeUpPoint.y;
        data.FloatValue = distance;
        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;
        DBController.Instance.AddObject<DBDataEnemy>(data);
    }

    /// <summary>
    /// Non-sleeping states reapply their side effects through SetStateForce. A Sleep record calls
    /// WakeUp instead, which takes the position just restored as the new wake-up point.
    /// </summary>
    public void Load(DBDataEnemy data)
    {
        state = data.state;
        transform.position = new Vector2(data.PositionX, data.PositionY);
        if (state != EnemyState.Sleep)
        {
            wakeUpPoint = new Vector2(data.StartPositionX, data.StartPositionY);
            SetStateForce(state);
        }
        else
            WakeUp();
        // Restored after SetStateForce(Follow), because that call zeroes distance and resets
        // lastPoint.
        if (state == EnemyState.Follow)
        {
            lastPoint = new Vector2(data.PositionX, data.PositionY);
            distance = data.FloatValue;
        }
    }

    /// <summary>
    /// Enters Dig without SetStateForce. The larger axis of the gap picks the dig animation.
    /// Example: from (0,0) toward (0,2), raz is (0,-2), so the dig is vertical with the flag true.
    /// </summary>
    public void DigInside(Vector2 pos)
    {
        state = EnemyState.Dig;
        var raz = (Vector2)transform.position - pos;
        if (Mathf.Abs(raz.x) > Mathf.Abs(raz.y))
        {
            animator.PlayDig(true, false);
        }
        else
        {
            animator.PlayDig(false, raz.y < 0);
        }
        animator.PlayAudioDIG();
    }

    void StartGounding()
    {
        flying = false;
        animator.PlayIdle(flying);
    }

    void StartFly()
    {
        flying = true;
        animator.PlayIdle(flying);
    }

    /// <summary>
    /// Casts 0.3 units straight down from the centre of mass and returns true when map lies below.
    /// </summary>
    bool CanGo(float upAngle)
    {
        var blockUp = Physics2D.Raycast(rigidBody.worldCenterOfMass, new Vector3(0, -0.1f), 0.3f, _mapLayerMask).collider;

        Debug.DrawRay(rigidBody.worldCenterOfMass, new Vector3(0, -0.3f));

        return blockUp != null;
    }

    /// <summary>
    /// The direct chase aims 0.4 below the player's position; every other state aims at the current
    /// path node.
    /// </summary>
    Vector2 GetDogpoint()
    {
        if (state == EnemyState.Follow)
        {
            return (Vector2)PlayerController.Instance.transform.position + new Vector2(0, -0.4f);
        }
        else
            return nextPoint;
    }

    public override void SetStateForce(EnemyState state)
    {
        base.SetStateForce(state);
        switch (state)
        {
            case EnemyState.Sleep:
                // The sleeper is registered as an INCELLDIACTIVE entry in the cell at its last
                // target node, then its object is disabled.
                EnemiesController.Instance.RegisterMonsterInCell(new DBDataEnemy() { Type = EnemiesTypes.INCELLDIACTIVE, PositionX = nextPoint.x, PositionY = nextPoint.y }, this);
                gameObject.SetActive(false);
                break;
            case EnemyState.WakingUp:
                break;
            case EnemyState.Follow:
                roundObstacle = false;
                distance = 0;
                lastPoint = transform.position;
                // The direct chase uses a dynamic body; routed travel switches it to kinematic.
                rigidBody.isKinematic = false;



                animator.PlayIdle(false);

                // Starts flying when no map lies within 1 unit below.
                flying = Physics2D.Raycast(rigidBody.worldCenterOfMass, new Vector3(0, -1), 1f, _mapLayerMask).collider == null;

                animator.PlayIdle(flying);
                // Attacks at once if attackTrigger already reports the player inside.
                if (attackTrigger.PlayerInside)
                    Attack();

                break;
            case EnemyState.AgressiveFollow:
                break;
            case EnemyState.GoOut:
                GoToCell(wakeUpPoint);
                rigidBody.isKinematic = true;
                animator.PlayAudioMove();

                break;
            case EnemyState.GoToSleep:
                break;
            case EnemyState.TestGo:
                break;
            case EnemyState.Dig:
                break;
            default:
                break;
        }
    }

    public override bool isFlying()
    {
        return flying;
    }


    /// <summary>
    /// Pathfinder queries are throttled to one per 0.5 s of accumulated time. After a query, Update
    /// runs once more, which advances the cooldown by Time.deltaTime and redraws the route.
    /// </summary>
    System.Collections.Generic.List<Vector2> GetPath(Vector3 start, Vector3 end,bool withDig)
    {
        if (cachedPathCooldown > 0.5f)
        {
            cachedPathCooldown = 0;
            path = CellPathfind.Instance.GetPath(start, end,withDig);
            Update();
        }

		return path;
    }

    public virtual void GoToCell(Vector2 v)
    {
        // A null route leaves the path, target and body type unchanged. Otherwise nodes with
        // positive y are flipped and the first node becomes the target.
        path = CellPathfind.Instance.GetPathToDigableBlock(transform.position, v);
        if (path == null)
        {
            return;
        }

        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].y > 0)
            {
                path[i] = new Vector2(path[i].x, -path[i].y);
            }
        }

        UpdateNextPoint();

        rigidBody.isKinematic = true;
    }

    /// <summary>
    /// The cooldown advances every frame except during Sleep. The rest only draws the route in the
    /// scene view: lines from node to node and a red chain starting at the enemy.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (state != EnemyState.Sleep)
        {
            cachedPathCooldown += Time.deltaTime;
        }


        if (path == null || path.Count < 2)
        {
            return;
        }

        for (int i = 0; i < path.Count - 1; i++)
        {
            Debug.DrawLine(path[i], path[i + 1]);
        }

        if (path != null)
        {
            Vector2 v2 = transform.position;


            for (int i = 0; i < path.Count; i++)
            {
                Debug.DrawLine(v2, path[i], Color.red);
                v2 = path[i];
            }
        }
    }

    /// <summary>
    /// Pops the front node into nextPoint and mirrors a positive y to negative; with no nodes left,
    /// the target becomes Vector2.zero. Each step rethrows a failure as a NullReferenceException
    /// with a tag appended to the message.
    /// </summary>
    void UpdateNextPoint()
    {
        try
        {
            if (path == null || !path.Any())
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
            if (nextPoint.y > 0)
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
    /// Only the chasing states attack. The sprite is flipped to face DogBehaviour.instance before
    /// the attack animation and sound play.
    /// </summary>
    public override void Attack()
    {
        if (state != EnemyState.Follow && state != EnemyState.FollowToCell)
        {
            return;
        }
        
        animator.SetFlip(transform.position.x > DogBehaviour.instance.transform.position.x);

        animator.PlayByteAnim();
        animator.PlayAudioATTACK();
    }
}
