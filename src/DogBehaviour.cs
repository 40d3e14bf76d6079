/*
 * Moves the player dog through a grid of map cells. It runs, digs left, right or down, climbs with
 * a jetpack, falls and stops. Touch direction changes come in through UpdateState and
 * UpdateDogState, which choose a MovementState. Update and FixedUpdate then apply velocities,
 * detect cell centres, landings and stops. A dig locks input (inputIgnore) and starts a coroutine
 * that moves the dog one cell, destroys the dug block, then either chains the next dig or hands
 * control back through OnDigEnd. Neighbouring blocks are cached per Direction and re-queried at
 * most once per frame. Food and health costs are raised as events for other components to apply.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ExEvent;
using UnityEngine;

public class DogBehaviour : EventBehaviour {
    /// <summary>
    /// Awake overwrites this static each time a dog awakes, so other components always reach the
    /// most recently awakened dog.
    /// </summary>
    public static DogBehaviour instance;
    /// <summary>
    /// Tells listeners which action should cost food. In this class only Dig is ever raised, from
    /// Dig_Common; the dog never changes the food value itself.
    /// </summary>
    public class RequestFoodDecreaseArgs : EventArgs
    {
        public enum RequstType
        {
            Dig,
            Run,
            Climb
        }

        public RequstType Type;
    }

    public event EventHandler<RequestFoodDecreaseArgs> RequestFoodDecrease;

    /// <summary>
    /// Builds the argument object and raises RequestFoodDecrease only when something is subscribed;
    /// with no subscribers the request is dropped.
    /// </summary>
    void DecreaseFood(RequestFoodDecreaseArgs.RequstType type)
    {
        var args = new RequestFoodDecreaseArgs() { Type = type };
        if (RequestFoodDecrease != null)
            RequestFoodDecrease(this, args);
    }

    /// <summary>
    /// Carries a health change; the only caller is the landing branch of FixedUpdate, which passes
    /// Drop with a negative Value taken from the fall damage table.
    /// </summary>
    public class RequestHealthDecreaseArgs : EventArgs
    {
        public enum RequstType
        {
            Drop,
        }

        public float Value;
        public RequstType Type;
    }

    public event EventHandler<RequestHealthDecreaseArgs> RequestHealthDecrease;

    /// <summary>
    /// Raises RequestHealthDecrease with the signed amount as given; applying it is left to
    /// subscribers.
    /// </summary>
    void DecreaseHealth(RequestHealthDecreaseArgs.RequstType type, float value)
    {
        var args = new RequestHealthDecreaseArgs() { Type = type, Value = value };
        if (RequestHealthDecrease != null)
            RequestHealthDecrease(this, args);
    }

    Rigidbody2D _rigidbody2D;
    public GameObject sideDigAnim;
    public GameObject downDigAnim;

    public Rigidbody2D rigidbody2D
    {
        // Looks up the Rigidbody2D on first access and reuses the cached reference afterwards.
        get { return _rigidbody2D ?? (_rigidbody2D = GetComponent<Rigidbody2D>()); }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Backing field for state; always write through the property so the sound and OnStateChange
    /// side effects happen.
    /// </summary>
    private MovementState _state;

    public event Action<MovementState> OnStateChange;

    /// <summary>
    /// The setter raises OnStateChange on every assignment, even when the value does not change,
    /// and every assignment of Run calls PlayIdle(RUN) again, including while already running.
    /// </summary>
    public MovementState state
    {
        get { return _state; }
        set
        {
            if (_state != value)
            {
                // A sound-loop stop is only considered when leaving Run, Climb, Idle or JumpDown, and
                // made when the new state is none of them nor Dig, which start their own loops.
                if(_state == MovementState.Run || _state == MovementState.Climb || _state == MovementState.Idle || _state == MovementState.JumpDown)
                {
                    if ((value != MovementState.Run && value != MovementState.Climb && value != MovementState.Idle && value != MovementState.Dig && value != MovementState.JumpDown))
                    {
                        SoundsController.instance.StopIdle();
                    }
                }
            }
            // The field is assigned whether or not the value changed; only the sound-stop check
            // above depends on a change.
            _state = value;
            if (OnStateChange != null)
                OnStateChange(value);
            

            if(_state == MovementState.Run)
            {
                SoundsController.instance.PlayIdle(SoundsController.IdleTypes.RUN);
            }
        }
    }

    public TouchBehaviour touchBehaviour;
    public DogAnimator dogAnimator;

    /// <summary>
    /// Used twice: as the overlap size when querying neighbour blocks in RefreshNeighbours, and as
    /// the speed factor for a slowed dog in MovingX (2 × 0.6 = 1.2).
    /// </summary>
    public const float overlapCheckDelta = 0.6f;

    /// <summary>
    /// Holds one Neighbour per Direction value. Start fills it with empty placeholders so lookups
    /// by any direction succeed before the first refresh. Read it through _neighbourBlock to get
    /// data for the current position.
    /// </summary>
    public readonly Dictionary<Direction, Neighbour> neighbourBlock = new Dictionary<Direction, Neighbour>();

    /// <summary>
    /// The first read in a frame calls RefreshNeighbours; later reads in the same frame return the
    /// cached entries, because Update clears refreshInCurrentFrame only once per frame.
    /// </summary>
    public Dictionary<Direction, Neighbour> _neighbourBlock
    {
        get
        {
            if (!refreshInCurrentFrame)
            {
                RefreshNeighbours();
            }
            
            return neighbourBlock;
        }
    }

    /// <summary>
    /// oldDirection and curDirection keep the last touch change that UpdateDogState accepted. While
    /// input is ignored only curIgonoreDirection follows the touch, so curDirection stays at the
    /// direction being dug.
    /// </summary>
    private Direction oldDirection;
    private Direction curDirection;
    private Direction _curIgonoreDirection;
    public bool _inputIgnore = false;

    /// <summary>
    /// Position of the block the dog is about to dig; Vector2.zero means none. CheckDig and
    /// OnEnterToCell set it, and Dig_Common and the refusal paths clear it.
    /// </summary>
    public Vector2 wantedBlock = Vector2.zero;

    private int lastVisitedCellX = int.MinValue;

    /// <summary>
    /// Minimum size of the horizontal swipe component before the sprite flips, so a nearly vertical
    /// swipe keeps the current facing.
    /// </summary>
    private const float nearK = 0.1f;

    /// <summary>
    /// Original gravity scale read in Start. Flying and digging set gravity to 0, and EndFly,
    /// OnDigEnd, ForceSleepONDigEnd and the trapdoor drop restore this value.
    /// </summary>
    private float _gravity;
    /// <summary>
    /// Written in LateUpdate, after every Update has moved the dog, so other scripts read one
    /// consistent position for the frame.
    /// </summary>
    public static Vector3 DOG_POS_IN_CURRENT_FRAME;

    /// <summary>
    /// Builds up with the distance flown while climbing within 30 degrees of straight up below y =
    /// -2, and drains at 20 per second otherwise. Above 4 it speeds up climbing and makes ceiling
    /// hits damaging; at 8 or more a head-on hit also damages.
    /// </summary>
    float flyBoostTimer = 0;

    /// <summary>
    /// Vertical velocity from the previous physics step during Fall; on landing it stands for the
    /// impact speed in the fall-height estimate.
    /// </summary>
    float _lastSpeed;
    Vector3 m_GroundContactNormal;
    /// <summary>
    /// Position at the last flight or fall sample; FlyStatistic, FlyFalling and GetClimbFood
    /// measure distances from it.
    /// </summary>
    Vector2 lastFlyPosition;

    private const float EpsilonMove = 0.1f;

    public float DigSpeed;
    public float ClimbSpeed;
    public float JumpDownForce;

    GameObject _digMovePart;

    /// <summary>
    /// A stop request from StopDog that has not completed yet; OnStopMethod clears it once the dog
    /// has actually come to rest.
    /// </summary>
    bool stopDog;
    DogStopReason stopReason;

    /// <summary>
    /// Point up to which climbing has already been charged; GetClimbFood measures from here and
    /// then moves it forward.
    /// </summary>
    Vector2 lastFoodFlyCoords;

    void Start()
    {
        // Layer index compared against colliders in OnCollisionEnter2D; the mask below is for
        // physics queries.
        layerMap = LayerMask.NameToLayer("Map");
        try
        {
            _gravity = rigidbody2D.gravityScale;
            // Map and Stones are different layers, so adding their single bits gives the same mask
            // as a bitwise OR. Every raycast and overlap in this class uses this mask.
            _mapLayerMask = (1 << LayerMask.NameToLayer("Map")) + (1 << LayerMask.NameToLayer("Stones"));
            // A placeholder for every Direction value, so dictionary reads never throw before
            // RefreshNeighbours first runs.
            foreach (var dir in (Direction[])Enum.GetValues(typeof(Direction)))
            {
                neighbourBlock[dir] = new Neighbour();
            }
        }
        catch (Exception)
        {

            throw;
        }
    }

    /// <summary>
    /// Last rounded cell coordinates. CheckChangeCell compares against them so enemies are told
    /// only when the rounded cell actually changes.
    /// </summary>
    int currentCellX;
    int currentCellY;

    int layerMap;

    /// <summary>
    /// Last direction reported by touch while input was locked. OnDigEnd resumes in it, and the dig
    /// chaining code compares it with curDirection.
    /// </summary>
    private Direction curIgonoreDirection
    {
        get { return _curIgonoreDirection; }
        set
        {
            _curIgonoreDirection = value;
        }
    }

    /// <summary>
    /// Subscriptions here are undone in OnDisable. A missing TouchBehaviour is treated as fatal,
    /// since no other input path exists.
    /// </summary>
    void OnEnable()
    {
        OnStop += OnStopMethod;

        if (touchBehaviour == null)
        {
            touchBehaviour = TouchBehaviour.Instance;
            if (touchBehaviour == null) throw new Exception("Touch Behaviour");
        }

        
        // Every touch direction change now goes to UpdateState, which is the entry point for
        // player input.
        touchBehaviour.OnDirectionChange += UpdateState;
        // The dog listens to its own cell-centre event, so CheckCenterVisit in Update is what
        // starts digging while running.
        OnEnterToCellEvent += OnEnterToCell;
    }

    void OnDisable()
    {
        if (touchBehaviour != null)
        {
            touchBehaviour.OnDirectionChange -= UpdateState;
        }

        OnEnterToCellEvent -= OnEnterToCell;
        OnStop -= OnStopMethod;
    }

    /// <summary>
    /// Set while a dig or an automatic move controls the dog. While true, UpdateDogState only
    /// records the requested direction and WasFixedUpdate applies no velocity.
    /// </summary>
    public bool inputIgnore
    {
        get { return _inputIgnore; }
        set
        {
            _inputIgnore = value;
        }
    }

    public event Action<int> OnEnterToCellEvent;

    /// <summary>
    /// Runs each time the dog is near a cell centre. It acts only underground (y at most 1) and
    /// while running left or right: it starts a dig into the cell ahead, stops quietly at a stone,
    /// or plays the refusal animation and switches to CancelDig.
    /// </summary>
    public void OnEnterToCell(int i)
    {
        if (transform.position.y > 1)
            return;

        // Triggers a breakable floor under the dog before deciding whether to keep running.
        if (state == MovementState.Run)
        {
            TryFloorFallActive();
        }

        if (state == MovementState.Run)
        {
            
            if (curDirection == Direction.Right || curDirection == Direction.Left)
            {
                if (CheckDig(curDirection))
                {
                    // The target is recorded before StartDig, which then moves the dog to the
                    // rounded neighbour cell.
                    wantedBlock = _neighbourBlock[curDirection].BC.Position;
                    StartDig(curDirection);
                }
                else if (!_neighbourBlock[curDirection].IsEmptyBlockWithoutStoneOrNull)
                {
                    if (curDirection == Direction.Right || curDirection == Direction.Left)
                    {
                        // A stone ahead clears the dig target and returns without changing state
                        // or velocity, so Run keeps pushing against the stone.
                        if (_neighbourBlock[curDirection].Stone != null)
                        {
                            wantedBlock = Vector2.zero;
                            return;
                        }
                    }

                    SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG, false);
                    // Here curDirection is always Left or Right, so the Jump animation is chosen;
                    // the flip argument is true for leftward directions. The callback returns to
                    // idle after the jump plays.
                    dogAnimator.ShowAnimation((curDirection == Direction.Down ? DogAnimations.JumpDown : DogAnimations.Jump), (a) =>
                    {
                        dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                    }, curDirection == Direction.Left | curDirection == Direction.UpLeft | curDirection == Direction.DownLeft, false);
                    // CancelDig is not Run, so WasFixedUpdate stops driving horizontal speed;
                    // zeroing velocity halts the dog at once.
                    state = MovementState.CancelDig;
                    rigidbody2D.velocity = Vector2.zero;
                }
            }
        }
    }

    /// <summary>
    /// True when x is within 0.1 of the nearest whole number. For example, x = 3.08 gives |3 −
    /// 3.08| = 0.08, so true; x = 3.3 gives 0.3, so false. With x = −2.95 the absolute values 3 and
    /// 2.95 differ by 0.05, so true.
    /// </summary>
    public bool IsCenterInCurrentCell()
    {
        return Mathf.Abs(Mathf.Abs(Mathf.Round(transform.position.x)) - Mathf.Abs(transform.position.x)) <= 0.1f;
    }

    /// <summary>
    /// Compares x with the block found in the given direction rather than with a rounded value;
    /// returns false when no block is there.
    /// </summary>
    public bool IsCenterInCurrentCell(Direction dir)
    {
        if (_neighbourBlock == null || _neighbourBlock[dir].BC == null)
        {
            return false;
        }
        return Mathf.Abs(transform.position.x - _neighbourBlock[dir].BC.Position.x) <= 0.1f;
    }

    /// <summary>
    /// Fires in every Update in which the dog is inside the 0.1 band, not once per cell, so
    /// OnEnterToCell can run on several frames in a row for the same cell.
    /// </summary>
    void CheckCenterVisit()
    {
        if (!IsCenterInCurrentCell())
            return;

        int currentCellX = (int)Math.Round(transform.position.x);

        lastVisitedCellX = currentCellX;

        if (OnEnterToCellEvent != null)
            OnEnterToCellEvent(currentCellX);
    }

    /// <summary>
    /// Touch handler; always passes ignoreInterface as false, so open windows block input.
    /// </summary>
    void UpdateState(Direction oldDir, Direction curDir)
    {
        UpdateDogState(oldDir, curDir);
    }

    /// <summary>
    /// Turns a direction change into a state. The steps in order: ignore input while a window is
    /// open, unless forced; trigger a breakable floor; when input is locked, the dog is dying or
    /// dead, or it sleeps in the house, only record the direction and end any climb; ignore
    /// repeated directions and input during sleep; handle climbing and starting a climb; then
    /// handle Left/Right running or digging, release to idle or sleep, and Down for digging,
    /// trapdoors or refusal.
    /// </summary>
    public void UpdateDogState(Direction oldDir, Direction curDir, bool ignoreInterface = false)
    {
        if (InterfaceController.instance.IsAnyWindowsOpened() && !ignoreInterface)
            return;

        TryFloorFallActive();

        // && binds tighter than ||, so a pending stop blocks input here only when its reason is
        // Death.
        if (inputIgnore || stopDog && stopReason == DogStopReason.Death || !Singleton<DeathContoller>.Instance.IsAlive || (Singleton<SleepController>.Instance.IsSleeping && Singleton<SleepController>.Instance.IsSleepingHouse))
        {
            // Remembered so OnDigEnd can continue in the direction the player chose while input
            // was locked.
            curIgonoreDirection = curDir;

            if(state == MovementState.Climb)
            {
                // A climb ends even while other input is ignored, so the dog does not hang in the
                // air.
                EndFly(false);
            }
            return;
        }

        // An unchanged direction does nothing; callers that must re-run the logic pass
        // Direction.Undefined as the old direction.
        if (oldDir == curDir) return;

        if(Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }

        curDirection = curDir;
        oldDirection = oldDir;
        
        if (state == MovementState.Climb)
        {
            // Releasing the touch, pointing down, or any swipe with a downward component ends the
            // climb into a fall.
            if (curDir == Direction.Undefined || curDir == Direction.Down || curDir == Direction.DownLeft || curDir == Direction.DownRight || TouchBehaviour.Instance.delta.normalized.y < 0)
            {
                if (state == MovementState.Climb && curDir == Direction.Undefined)
                {
                    // The drop sound plays at most once every 3 seconds. The cooldown starts at
                    // DateTime.MinValue, so the first drop always plays it.
                    if ((DateTime.UtcNow - dogdropCooldown).TotalSeconds > 3)
                    {
                        dogdropCooldown = DateTime.UtcNow;
                        SoundsController.instance.PlaySoundThird(AudioTypes.DOG_DROP);
                    }
                }

                EndFly(false);
                return;
            }
        }
        

        // CanFly is true during a fall or below y = 0.9, so Up starts the jetpack underground or
        // in mid-fall but not on the surface.
        if (curDir == Direction.Up && CanFly())
        {
            StartFly();
            return;
        }
        

        // While climbing or falling, ground movement is not allowed.
        if (state == MovementState.Climb || state == MovementState.Fall)
            return;



        // Left or Right first tries to dig. If the cell ahead is blocked and cannot be dug, the
        // dog refuses, but only underground and only when that cell is not empty and holds no
        // stone. Every other case runs.
        if (curDir == Direction.Right || curDir == Direction.Left)
        {
            if (CheckDig(curDir))
            {
                StartDig(curDir);
                return;
            }
            else if (!_neighbourBlock[curDir].IsEmptyBlockWithoutStoneOrNull)
            {
                // The Stone check uses Unity's object-to-bool conversion. With a stone ahead the
                // refusal is skipped and the dog runs until OnEnterToCell stops it.
                if ((curDir != Direction.Right && curDir != Direction.Left) || !_neighbourBlock[curDir].Stone)
                {
                    if (transform.position.y < 1)
                    {
                        if (!_neighbourBlock[curDir].IsEmpty)
                        {
                            if (IngameTutorial.instance != null)
                            {
                                // The refusal sound plays here only while an IngameTutorial
                                // instance exists; the state change and animation happen in every
                                // case.
                                SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG, false);
                            }

                            state = MovementState.CancelDig;
                            dogAnimator.ShowAnimation((curDirection == Direction.Down ? DogAnimations.JumpDown : DogAnimations.Jump), (a) =>
                            {
                                dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                            }, curDirection == Direction.Left || curDirection == Direction.UpLeft || curDirection == Direction.DownLeft, false);
                            return;
                        }
                    }
                }
            }

            // The ShowRun argument is true for any direction that is not rightward, which makes
            // the sprite face left.
            state = MovementState.Run;
            dogAnimator.ShowRun(curDir != Direction.Right && curDir != Direction.DownRight && curDir != Direction.UpRight);
        }

        // Undefined means the touch was released. JumpDown and CancelDig are left alone so their
        // animation callbacks can finish.
        if (curDir == Direction.Undefined && state != MovementState.JumpDown && state != MovementState.CancelDig)
        {

            // With low energy, no finger down, and the auto-eat controller allowing it, the dog
            // falls asleep instead of going idle.
            if (Singleton<EnergyController>.Instance != null && Singleton<EnergyController>.Instance.IsUnderBoundaryValue(false) && !TouchBehaviour.Instance.IsPressed && Singleton<AutoEatController>.Instance.CanSlowSleep())
            {
                Singleton<SleepController>.Instance.StartBlockedSleep();
            }
            else
            {
                state = MovementState.Idle;
                dogAnimator.ShowIdle(dogAnimator.FlippedNow());
            }

            // Horizontal and vertical velocity are both cleared, whether the dog goes idle or to
            // sleep.
            rigidbody2D.velocity = Vector2.zero;
        }

        // Down digs when possible. Over a top door it drops through a hole. Over anything else
        // that is not empty it refuses, and over empty space it does nothing.
        if (curDir == Direction.Down)
        {
            if (_neighbourBlock[Direction.Down].IsDigable && CheckDig(Direction.Down))
            {
                    StartDig(Direction.Down);
            }
            else if (_neighbourBlock[Direction.Down].IsTopDoor)
            {
                rigidbody2D.gravityScale = _gravity;
                _neighbourBlock[Direction.Down].BC.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);

                if (_neighbourBlock.ContainsKey(Direction.DownLeft))
                {
                    if (_neighbourBlock[Direction.DownLeft].IsTopDoor)
                    {
                        Vector2 pos = _neighbourBlock[Direction.Down].BC.Position;
                        pos.x -= 1;

                        // The side door is looked up again from the map at one cell beside the
                        // door under the dog, and is checked to be a top door before its collider
                        // is opened.
                        var block = Singleton<MapController>.Instance.getBC(pos);

                        if (block.IsTopDoor)
                        {
                            block.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);
                        }
                    }
                }

                if (_neighbourBlock.ContainsKey(Direction.DownRight))
                {
                    if (_neighbourBlock[Direction.DownRight].IsTopDoor)
                    {

                        Vector2 pos = _neighbourBlock[Direction.Down].BC.Position;
                        pos.x += 1;

                        var block = Singleton<MapController>.Instance.getBC(pos);

                        if (block.IsTopDoor)
                        {
                            block.Cast<TopBlockController>().DisableColliderUntilDrop(gameObject);
                        }
                    }
                }


                rigidbody2D.velocity = Vector2.zero;
                // A small upward push after zeroing velocity gives the hop of the jump-down
                // animation before gravity takes over.
                rigidbody2D.AddForce(new Vector3(0, 1, 0) * JumpDownForce);

                state = MovementState.JumpDown;

                SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FLYING_TO_HOLE);

                // When the jump finishes, the callback unblocks the animator, loops FlyDown and
                // sets Fall, which makes FixedUpdate start checking for the landing.
                dogAnimator.ShowAnimation(DogAnimations.JumpDown, (a) => {
                    dogAnimator.blocked = false;
                    dogAnimator.ShowAnimation(DogAnimations.FlyDown, true);
                    state = MovementState.Fall;
                }, dogAnimator.FlippedNow(), false);
            }
            
            else
            {
                // A filled block below that cannot be dug gives the refusal; an empty one does
                // nothing, since WasFixedUpdate starts a fall when the dog moves down over it.
                if (!_neighbourBlock[Direction.Down].IsEmpty)
                {
                    CancelDig();
                }
            }
        }
    }

    /// <summary>
    /// Plays the refusal, stops horizontal movement but keeps vertical velocity, and goes back to
    /// Idle once the animation calls back.
    /// </summary>
    void CancelDig()
    {
        state = MovementState.CancelDig;
        SoundsController.instance.PlaySound(AudioTypes.DOG_NO_DIG, false);
        dogAnimator.ShowAnimation((curDirection == Direction.Down ? DogAnimations.JumpDown : DogAnimations.Jump), (a) =>
        {
            dogAnimator.ShowIdle(dogAnimator.FlippedNow());
            state = MovementState.Idle;
        }, dogAnimator.FlippedNow(), false);
        rigidbody2D.velocity = new Vector2(0, rigidbody2D.velocity.y);
    }

    /// <summary>
    /// Cleared at the start of each Update and set by RefreshNeighbours, so neighbour queries run
    /// at most once per frame.
    /// </summary>
    private bool refreshInCurrentFrame;

    /// <summary>
    /// The order matters: clearing the flag first makes the first neighbour read of the frame
    /// fresh. WasFixedUpdate applies movement before CheckStop compares velocities. FlyFalling runs
    /// last, after any state change this frame.
    /// </summary>
    void Update()
    {
        refreshInCurrentFrame = false;

        FlyStatistic();
        CheckChangeCell();
        WasFixedUpdate();

        CheckStop();

        CheckCenterVisit();

        FlyFalling();
    }

    void LateUpdate()
    {
        DOG_POS_IN_CURRENT_FRAME = transform.position;
    }

    /// <summary>
    /// Distance travelled in the current fall; FlyFalling adds to it each frame, and it is reset
    /// when not falling and by StartFall.
    /// </summary>
    public static float fallTimer { get; private set; }

    /// <summary>
    /// Tracks the boost while climbing. The Lerp factor (timer − 4) / 4 is clamped to 0..1: a timer
    /// of 4 leaves velocity unchanged, 6 gives 1.5 times, 8 or more gives double.
    /// </summary>
    private void FlyStatistic()
    {
        if (state == MovementState.Climb)
        {
            bool isBoost = Mathf.Abs(Vector2.Angle(Vector2.up, rigidbody2D.velocity)) <= 30;
            isBoost = isBoost && transform.position.y < -2;
            if (isBoost)
            {
                flyBoostTimer += Vector2.Distance(lastFlyPosition, transform.position);
                rigidbody2D.velocity = Vector2.Lerp(rigidbody2D.velocity, rigidbody2D.velocity * 2, (flyBoostTimer - 4f) / 4f);
            }
            else
            {
                // Drains at 20 per second once the dog leaves the boost cone, so a full timer of 8
                // is gone in 0.4 s; it is clamped at 0.
                flyBoostTimer = flyBoostTimer - Time.deltaTime * 20;
                if(flyBoostTimer < 0)
                {
                    flyBoostTimer = 0;
                }
            }
            // Updated on every climbing frame, boosting or not, so the next frame adds only that
            // frame's travel.
            lastFlyPosition = transform.position;
        }        
    }

    /// <summary>
    /// Adds the distance since the last sample to fallTimer while falling and resets it otherwise;
    /// it shares lastFlyPosition with the flight statistics.
    /// </summary>
    private void FlyFalling()
    {
        if(state == MovementState.Fall)
        {
            fallTimer += Vector2.Distance(lastFlyPosition, transform.position);
            lastFlyPosition = transform.position;
        }
        else
        {
            fallTimer = 0;
        }
    }

    /// <summary>
    /// Rounds the position to whole cells and tells EnemiesController when either coordinate
    /// changes; moving from x = 2.49 to 2.51 changes the cell from 2 to 3.
    /// </summary>
    public void CheckChangeCell()
    {
        int x = Mathf.RoundToInt(transform.position.x);
        int y = Mathf.RoundToInt(transform.position.y);

        bool isChange = false;

        if (currentCellX != x)
        {
            currentCellX = x;
            isChange = true;
        }
        if (currentCellY != y)
        {
            currentCellY = y;
            isChange = true;
        }

        if(isChange && EnemiesController.Instance != null)
            EnemiesController.Instance.OnChangeDogCell();
    }

    

    /// <summary>
    /// Reacts only while falling or climbing and only to Map-layer colliders. Dust always spawns at
    /// the first contact. With a boost above 4, a hit above the dog's centre checks for damage:
    /// near the block centre counts as head-on, off-centre as clipping an edge.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {
        if(state != MovementState.Fall && state != MovementState.Climb)
        {
            return;
        }
        if (coll.collider.gameObject.layer == layerMap)
        {
            DustSpawner.Instance.SpawnDust(coll.contacts[0].point);
            // Only a boost above 4 can damage; below that a hit only makes dust.
            if (flyBoostTimer > 4f)
            {
                if (coll.contacts[0].point.y > transform.position.y)
                {
                    // A contact within 0.61 of the collider's centre counts as head-on; here the
                    // landing sound plays, and damage follows only at a boost of 8 or more.
                    if (Vector2.Distance(coll.collider.bounds.center, coll.contacts[0].point) < 0.61f)
                    {
                        if (flyBoostTimer >= 8f)
                        {
                            Singleton<HealthController>.Instance.DamageForBoostFlyStop();
                        }
                        SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG__LANDED);
                    }
                    else
                    {
                        // An off-centre hit: x is rounded to the cell column and y is moved up
                        // half a cell, to look up the block that was struck.
                        Vector2 contactCell = coll.contacts[0].point;
                        contactCell.x = Mathf.RoundToInt(contactCell.x);
                        contactCell.y += 0.5f;
                        if(contactCell.x < coll.contacts[0].point.x && coll.contacts[0].point.x - contactCell.x > contactCell.x + 1 - coll.contacts[0].point.x)
                        {
                            contactCell.x += 1;
                        }
                        // Hitting an empty cell causes no damage.
                        var colBlock = Singleton<MapController>.Instance.getBC(contactCell);
                        if(colBlock.IsEmpty)
                        {
                            return;
                        }

                        var leftBlock = Singleton<MapController>.Instance.GetNeighbour(colBlock.Position, Direction.Left);
                        var rightBlock = Singleton<MapController>.Instance.GetNeighbour(colBlock.Position, Direction.Right);

                        // Picks whichever side neighbour is nearer to the contact. If that
                        // neighbour is filled, the hit was in a wall, and no damage is dealt.
                        if (Vector2.Distance(leftBlock.Position, coll.contacts[0].point) > Vector2.Distance(rightBlock.Position, coll.contacts[0].point))
                        {
                            if (!rightBlock.IsEmpty)
                            {
                                return;
                            }
                        }
                        else if (!leftBlock.IsEmpty)
                        {
                            return;
                        }

                        // Damage here happens at any boost above 4, lower than the head-on
                        // threshold of 8.
                        Singleton<HealthController>.Instance.DamageForBoostFlyStop();
                    }
                }
            }
        }
    }



    /// <summary>
    /// Raised when the dog comes to rest. OnStopMethod is subscribed, so this is how a pending
    /// StopDog completes.
    /// </summary>
    public event Action OnStop;
    Vector2 stopChecklastVelocity = Vector2.zero;

    /// <summary>
    /// Detects the frame on which the dog goes from moving (above 0.01) to still (below 0.01), and
    /// raises OnStop on that transition unless the dog is falling. The landing code in FixedUpdate
    /// handles the falling case.
    /// </summary>
    void CheckStop()
    {
        if (stopChecklastVelocity.magnitude > 0.01f)
        {
            
            if (rigidbody2D.velocity.magnitude < 0.01f)
            {
                if (OnStop != null && state != MovementState.Fall)
                    OnStop();
            }
        }
        stopChecklastVelocity = rigidbody2D.velocity;
    }

    /// <summary>
    /// On the surface (y of 1 or more) the dog always counts as grounded. Below it, five short rays
    /// from the centre of mass, one straight down and four slanted, look for Map or Stones
    /// colliders within 0.45; any hit counts.
    /// </summary>
    private bool IsGrounded()
    {
        if (transform.position.y >= 1)
        {
            return true;
        }

        return Physics2D.RaycastNonAlloc(rigidbody2D.worldCenterOfMass, isGroundedDirectionLeft, hits, isGroundedDistance, _mapLayerMask) > 0
        || Physics2D.RaycastNonAlloc(rigidbody2D.worldCenterOfMass, isGroundedDirectionMiddle, hits, isGroundedDistance, _mapLayerMask) > 0
        || Physics2D.RaycastNonAlloc(rigidbody2D.worldCenterOfMass, isGroundedDirectionMiddle2, hits, isGroundedDistance, _mapLayerMask) > 0
        || Physics2D.RaycastNonAlloc(rigidbody2D.worldCenterOfMass, isGroundedDirectionRight2, hits, isGroundedDistance, _mapLayerMask) > 0
        || Physics2D.RaycastNonAlloc(rigidbody2D.worldCenterOfMass, isGroundedDirectionRight, hits, isGroundedDistance, _mapLayerMask) > 0;
    }


    Vector2 lastVelocity = Vector2.zero;


    /// <summary>
    /// The ray fan used by IsGrounded. The single-entry hits buffer is enough, because only the hit
    /// count is checked.
    /// </summary>
    private float isGroundedDistance = 0.45f;
    private Vector3 isGroundedDirectionLeft = new Vector3(0, -1);
    private Vector3 isGroundedDirectionMiddle = new Vector3(0.25f, -1);
    private Vector3 isGroundedDirectionMiddle2 = new Vector3(0.5f, -1);
    private Vector3 isGroundedDirectionRight = new Vector3(-0.25f, -1);
    private Vector3 isGroundedDirectionRight2 = new Vector3(-0.5f, -1);
    RaycastHit2D[] hits = new RaycastHit2D[1];

    

    /// <summary>
    /// Only the Fall state is handled here: detect the landing, apply fall damage and resume input,
    /// or else allow steering while a finger is down.
    /// </summary>
    void FixedUpdate()
    {
        if (state == MovementState.Fall)
        {
            // Landed means a ray finds ground and vertical speed is between −0.01 and 0, so the
            // body has actually come to rest.
            if (IsGrounded() && rigidbody2D.velocity.y > -0.01f && rigidbody2D.velocity.y <= 0)
            {
                SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG__LANDED);
                // Cells fallen are estimated from the previous step's speed as v² / |g|. For
                // example, a speed of −10 with gravity −9.81 gives 100 / 9.81 ≈ 10.2, which rounds
                // to 10.
                int fallCells = Mathf.RoundToInt(Mathf.Abs((_lastSpeed * _lastSpeed) / Physics2D.gravity.y));

                // Keeps the table index at 14 or below; any longer fall is treated as 14 cells.
                if (fallCells >= 15)
                {
                    fallCells = 14;
                }

                // Falls of fewer than 4 cells cost nothing. For example, speed −6 gives 36 / 9.81
                // ≈ 3.7, which rounds to 4 and does cost health, if BuffController allows it.
                if (fallCells >= 4 && Singleton<BuffController>.Instance.CanDamageByStopFly())
                {
                    DecreaseHealth(RequestHealthDecreaseArgs.RequstType.Drop, -Singleton<HealthController>.Instance.FallDamageForCells[fallCells]);
                }

                state = MovementState.Idle;
                if (transform.position.y > 0)
                {
                    dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                }

                // While something else controls the dog, it stays Idle after landing.
                if (inputIgnore)
                    return;

                // CheckStop ignores the Fall state, so a stop requested during a fall completes
                // here on landing.
                if (stopDog)
                {
                    if (OnStop != null)
                        OnStop();
                    return;
                }

                if (Singleton<DeathContoller>.Instance.IsAlive)
                {
                    // With no direction held the dog just shows idle. Otherwise the held direction
                    // is replayed from Undefined, because UpdateDogState ignores calls where old
                    // and new match.
                    if (curDirection == Direction.Undefined)
                    {
                        dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                    }
                    else
                    {
                        state = MovementState.Idle;
                        UpdateState(Direction.Undefined, curDirection);
                    }
                }
            }
            else
            {
                if (inputIgnore || (stopDog && stopReason == DogStopReason.Death))
                    return;

                // Steering in the air works only while the screen is being touched.
                if (TouchBehaviour.Instance.IsPressed)
                {
                    FallingControl();
                }
            }

            lastVelocity = rigidbody2D.velocity;
            // Stored after every Fall step, so the landing step above reads the speed from just
            // before impact.
            _lastSpeed = rigidbody2D.velocity.y;
        }
    }

    /// <summary>
    /// Called from Update, not from the physics step. First it starts a fall when a dynamic,
    /// gravity-affected body moves down faster than 0.3 underground with nothing below. Then,
    /// unless input is locked, it drives Run or Climb velocity.
    /// </summary>
    void WasFixedUpdate()
    {
        if(state != MovementState.Fall && !rigidbody2D.isKinematic && rigidbody2D.gravityScale > 0)
        {
            if(rigidbody2D.velocity.y < -0.3f)
            {
                if(transform.position.y < 0.9f)
                {
                    if(_neighbourBlock[Direction.Down].IsEmptyOrNull)
                    {
                        StartFall(dogAnimator.FlippedNow());
                    }
                }
            }
        }

        if (inputIgnore)
            return;

        switch (state)
        {
            case MovementState.Run:
                // positive means moving right.
                bool positive = curDirection == Direction.Right || curDirection == Direction.UpRight || curDirection == Direction.DownRight;

                if (!positive)
                {
                    // Up while running keeps the dog going right if the last direction was
                    // rightward; otherwise it runs left. This happens when Up cannot start a
                    // climb, for example on the surface.
                    if (curDirection == Direction.Up)
                    {
                        if (oldDirection == Direction.Right || oldDirection == Direction.UpRight || oldDirection == Direction.DownRight)
                        {
                            positive = true;
                        }
                    }
                }

                MovingX(positive);

                break;

            case MovementState.Climb:
                // A downward swipe during a climb ends it into a fall, with the sprite facing the
                // swipe's horizontal side.
                if (TouchBehaviour.Instance.delta.normalized.y < 0)
                {
                    EndFly(true);
                }
                else
                {
                    Flying();
                }
                break;
        }
    }

    

    /// <summary>
    /// Enters Fall with the falling loop animation and sound, and restarts the fall distance count.
    /// </summary>
    void StartFall(bool FlipedNow)
    {
        state = MovementState.Fall;
        dogAnimator.ShowAnimation(DogAnimations.FlyDown, FlipedNow, true);
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FALLING);
        fallTimer = 0;
    }

    /// <summary>
    /// Below y = 1, the velocity follows an upward swipe, or goes straight up otherwise, at
    /// ClimbSpeed, with gravity off. It is scaled by the boost: a timer of 4 or less gives 1×, 6
    /// gives 1.5×, 8 or more gives 2×, since Mathf.Lerp clamps. Reaching y = 1 ends the climb into
    /// a fall.
    /// </summary>
    void Flying()
    {
        Vector2 vel = new Vector2(0, ClimbSpeed);
        
        if (transform.position.y < 1)
        {
            Vector2 swipeDirection = TouchBehaviour.Instance.delta.normalized;
            if (swipeDirection.y > 0)
            {
                vel = swipeDirection * ClimbSpeed;
            }
            else
            {
                vel = new Vector2(0, ClimbSpeed);
            }
            
            rigidbody2D.gravityScale = 0;
            var dm = Mathf.Lerp(1f, 2, (flyBoostTimer - 4f) / 4f);
            rigidbody2D.velocity = vel * dm;
            

            // The sprite flips only for a clearly horizontal swipe, above nearK, so small jitters
            // keep the current facing.
            if (Mathf.Abs(touchBehaviour.delta.normalized.x) > nearK)
            {
                dogAnimator.SetFlip(touchBehaviour.delta.normalized.x < 0);
            }
        }
        else
        {
            EndFly(false);
        }
    }
    
    /// <summary>
    /// Sets horizontal speed from the swipe times ClimbSpeed and keeps the falling speed.
    /// Horizontal speed is zero while a Map or Stones collider lies within 0.4 of the centre of
    /// mass.
    /// </summary>
    void FallingControl()
    {
        bool overlapped = Physics2D.OverlapCircle(rigidbody2D.worldCenterOfMass, 0.4f, _mapLayerMask) && Physics2D.OverlapCircle(rigidbody2D.worldCenterOfMass, 0.4f, _mapLayerMask);
        rigidbody2D.velocity = new Vector2(overlapped ? 0 : (touchBehaviour.delta.normalized * ClimbSpeed).x, rigidbody2D.velocity.y);
        if (Mathf.Abs(touchBehaviour.delta.normalized.x) > nearK)
        {
            dogAnimator.SetFlip(touchBehaviour.delta.normalized.x < 0);
        }
    }

    /// <summary>
    /// Speed is moveSpeed, times 0.6 when slowed, times the buff multiplier. For example, 2 × 0.6 ×
    /// 1.5 = 1.8, made negative for left. Only x is set, so gravity keeps acting on y.
    /// </summary>
    void MovingX(bool positive)
    {
        float speed = positive ? moveSpeed : -1 * moveSpeed;

        if (SlowDogController.IsSlowDog())
        {
            speed *= overlapCheckDelta;
        }
        speed *= Singleton<BuffController>.Instance.GetDogSpeed();

        rigidbody2D.velocity = new Vector2(speed, rigidbody2D.velocity.y);
    }

    /// <summary>
    /// Starts a climb. The flight distance marks are reset to here, reaction sounds play at most
    /// once every 3 seconds, the boost timer is cleared, and the body stops so Flying sets velocity
    /// from a standstill.
    /// </summary>
    void StartFly()
    {
        lastFlyPosition = transform.position;
        lastFoodFlyCoords = lastFlyPosition;
        dogAnimator.ShowAnimation(DogAnimations.JetPack, (touchBehaviour.delta.normalized.x <= 0), true);
        if ((DateTime.UtcNow - dogReactionCooldown).TotalSeconds > 3)
        {
            dogReactionCooldown = DateTime.UtcNow;
            SoundsController.instance.PlayRandomSound(new AudioTypes[] { AudioTypes.DOG_REACTION_2, AudioTypes.DOG_REACTION_3, AudioTypes.DOG_REACTION_4 });
            SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG_TAKE);
        }
        state = MovementState.Climb;
        flyBoostTimer = 0;
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.JET_PACK);
        rigidbody2D.velocity = Vector2.zero;
        _lastSpeed = 0;
    }

    System.DateTime dogdropCooldown = DateTime.MinValue;
    System.DateTime dogReactionCooldown = DateTime.MinValue;
    /// <summary>
    /// Restores normal physics and turns the climb into a fall. Velocity is divided by 3 and
    /// horizontal speed is dropped. The cap tests the velocity before division: any original upward
    /// speed above 2/3 leaves exactly 2/3 (6 becomes 2/3), while 0.5 becomes about 0.17.
    /// touchFlipping picks the facing from the swipe instead of the current sprite.
    /// </summary>
    void EndFly(bool touchFlipping)
    {
        rigidbody2D.gravityScale = _gravity;
        rigidbody2D.isKinematic = false;
        Vector2 velocity = rigidbody2D.velocity / 3;
        if (rigidbody2D.velocity.y > (2f / 3f))
        {
            velocity.y = (2f / 3f);
        }
        velocity.x = 0;
        rigidbody2D.velocity = velocity;
        SoundsController.instance.StopIdle();
        StartFall(touchFlipping ? touchBehaviour.delta.normalized.x < 0 : dogAnimator.FlippedNow());
    }

    /// <summary>
    /// A climb can start while falling or anywhere below y = 0.9; on the surface it cannot.
    /// </summary>
    bool CanFly()
    {
        if(state == MovementState.Fall)
        {
            return true;
        }
        if ((transform.position.y < 0.9))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the breakable-floor action on the block below the dog, if that block is a breakable
    /// floor.
    /// </summary>
    private void TryFloorFallActive()
    {
        if (_neighbourBlock[Direction.Down].IsFloorFall)
        {
            _neighbourBlock[Direction.Down].BC.FloorDestroy();
        }
    }

    /// <summary>
    /// Queries the block in every direction around the current position, using overlap size 0.6.
    /// The flag is set before the loop because the writes go through the _neighbourBlock getter,
    /// which would otherwise call this method again.
    /// </summary>
    void RefreshNeighbours()
    {
        if (refreshInCurrentFrame)
        {
            return;
        }
        refreshInCurrentFrame = true;

        foreach (var dir in (Direction[])Enum.GetValues(typeof(Direction)))
        {
            _neighbourBlock[dir] = Neighbour.OverlapBlock(transform.position, dir, _mapLayerMask, overlapCheckDelta);
        }
    }

    private int _mapLayerMask;

    #region Digging

    /// <summary>
    /// The block being dug. Dig_Common fills it through MapController.DigBlock, and the move
    /// coroutines destroy it at the end of the dig.
    /// </summary>
    public FilledBlockController _digObject;

    /// <summary>
    /// Returns true only when the dog is alive, has enough food, is not in sleeping mode, has no
    /// window open and has no pending stop. A side dig also needs a filled, diggable block ahead
    /// and filled ground below; a down dig needs a diggable block below. In both cases
    /// EnemiesController.IsBlockDigable must return false for that block. wantedBlock is set along
    /// the way and cleared when the enemy check refuses.
    /// </summary>
    bool CheckDig(Direction direction)
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return false;
        }
        if (Singleton<FoodController>.Instance.IsUnderBoundaryValue(false))
        {
            return false;
        }
        if (Singleton<EnergyController>.Instance.IsSleepingMode())
        {
            return false;
        }
        if (InterfaceController.instance.IsAnyWindowsOpened())
        {
            return false;
        }
        
        if (stopDog)
        {
            return false;
        }
        
        if (direction == Direction.Left || direction == Direction.Right)
        {
            if (!_neighbourBlock[direction].IsEmptyBlockWithoutStoneOrNull)
            {
                if (_neighbourBlock[direction].IsDigable)
                {
                    // Either condition lets the side check go on. The test just below still
                    // requires filled ground, so a side dig never starts while standing over empty
                    // space.
                    if (!_neighbourBlock[Direction.Down].IsEmptyOrNull || _neighbourBlock[direction].BC.Position.y <= 90)
                    {
                        wantedBlock = _neighbourBlock[direction].BC.Position;
                        if(!_neighbourBlock[Direction.Down].IsEmpty)
                        {
                            if (!EnemiesController.Instance.IsBlockDigable(_neighbourBlock[direction].BC.Position, true))
                            {
                                return true;
                            }
                            else
                                wantedBlock = Vector2.zero;
                        }
                    }
                }
            }
        }

        if (direction == Direction.Down)
        {
            if (_neighbourBlock[Direction.Down].IsDigable)
            {
                wantedBlock = _neighbourBlock[direction].BC.Position;
                if(!EnemiesController.Instance.IsBlockDigable(_neighbourBlock[Direction.Down].BC.Position, true))
                {
                    return true;
                }
                wantedBlock = Vector2.zero;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the dig visuals and physics like OnDigEnd, but clears both directions and does not
    /// call UpdateState, so the dog stays still afterwards.
    /// </summary>
    public void ForceSleepONDigEnd()
    {
        sideDigAnim.SetActive(false);
        downDigAnim.SetActive(false);

        inputIgnore = false;
        rigidbody2D.gravityScale = _gravity;
        rigidbody2D.isKinematic = false;
        SoundsController.instance.StopSound(AudioTypes.NONE);
        oldDirection = Direction.Undefined;
        curDirection = Direction.Undefined;
    }

    /// <summary>
    /// Gives control back after a dig. With a pending Death stop the dog is set Idle, OnStop
    /// completes the stop, and input is then locked for good. Otherwise physics is restored and
    /// movement resumes: toIdleState true releases to Undefined, false replays the direction
    /// recorded while digging.
    /// </summary>
    public void OnDigEnd(bool toIdleState)
    {
        sideDigAnim.SetActive(false);
        downDigAnim.SetActive(false);

        inputIgnore = false;


        if (stopDog && stopReason == DogStopReason.Death)
        {
            rigidbody2D.gravityScale = _gravity;
            rigidbody2D.isKinematic = false;
            SoundsController.instance.StopSound(AudioTypes.NONE);
            
            // inputIgnore was cleared above, so this UpdateState call is not turned away by the
            // lock.
            UpdateState(curDirection, Direction.Undefined);
            state = MovementState.Idle;

            if (OnStop != null)
                OnStop();

            inputIgnore = true;

            return;
        }


        rigidbody2D.gravityScale = _gravity;
        rigidbody2D.isKinematic = false;
        SoundsController.instance.StopSound(AudioTypes.NONE);

        // curDirection is still the dug direction, so this works as old to new. If the player
        // switched direction during the dig, the dog carries on that way.
        UpdateState(curDirection, toIdleState ? Direction.Undefined : curIgonoreDirection);
    }

    /// <summary>
    /// Scare damage is taken once per dig start. A side dig moves exactly one cell at DigSpeed and,
    /// in its callback, tries to chain the next dig. A down dig starts at once when centred over
    /// the current cell; otherwise the dog first walks to the centre at moveSpeed, with input
    /// locked, and digs down on arrival.
    /// </summary>
    void StartDig(Direction direction)
    {
        float dogDigDamage = Singleton<ScareController>.Instance.GetDigDamage(direction == Direction.Down);

        if (direction == Direction.Right || direction == Direction.Left)
        {
            _digObject = _neighbourBlock[direction].BC as FilledBlockController;
            if (_digObject != null)
            {
                if (_digObject.IsDigable)
                {
                    Dig_Common(direction);
                    
                    // The target is the neighbour cell's whole x; for example, x = 3.04 digging
                    // right moves to 4.
                    var pos = direction == Direction.Right ? Mathf.Round(transform.position.x + 1) : Mathf.Round(transform.position.x - 1);
                    // The callback runs after the dug block is destroyed. It either chains another
                    // dig or ends the dig here.
                    AutoMoveX(pos, DigSpeed, () =>
                    {
                        if (!TryGoAutoMoveXAgain())
                        {
                            OnDigEnd(false);
                        }
                    });
                }
            }
        }
        if (direction == Direction.Down)
        {
            // The centred case applies its own damage and returns, so the damage at the end does
            // not count it twice.
            if (IsCenterInCurrentCell(Direction.Undefined))
            {
                curIgonoreDirection = Direction.Down;
                StartDigDown();
                if (dogDigDamage > 0)
                {
                    Singleton<HealthController>.Instance.AddHealth(-dogDigDamage);
                }
                return;
            }
            // The centre comes from the block the dog stands in, or from the rounded x when there
            // is none.
            float targetX = (_neighbourBlock[Direction.Undefined].BC == null ? Mathf.Round(transform.position.x) : _neighbourBlock[Direction.Undefined].BC.Position.x);
            bool lookLeft = targetX < transform.position.x;
            inputIgnore = true;
            curIgonoreDirection = Direction.Down;
            state = MovementState.Run;
            dogAnimator.ShowRun(lookLeft);
            // The coroutine is started directly, not through AutoMoveX, so curIgonoreDirection
            // stays Down for the chaining check.
            StartCoroutine(AutoMoveXCoroutine(moveSpeed, targetX, () =>
            {
                StartDigDown();
            }));
        }

        if (dogDigDamage > 0)
        {
            Singleton<HealthController>.Instance.AddHealth(-dogDigDamage);
        }
    }

    /// <summary>
    /// Digs into the block below, unless the dog is dead. A thicket cannot be dug: it ends the dig
    /// and plays the refusal. A diggable block moves the dog down one cell. For example, y = 0
    /// gives Round(−1.12) = −1.
    /// </summary>
    void StartDigDown()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }

        _digObject = _neighbourBlock[Direction.Down].BC as FilledBlockController;
        if (_digObject != null && _digObject.IsThicket)
        {
            _digObject = null;
            OnDigEnd(false);
            dogAnimator.ShowAnimation((curDirection == Direction.Down ? DogAnimations.JumpDown : DogAnimations.Jump), (a) =>
            {
                dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                state = MovementState.Idle;
            }, dogAnimator.FlippedNow(), false);
            return;
        }
        if ((bool)_digObject && _digObject.IsDigable && !_digObject.IsThicket)
        {
            inputIgnore = true;
            state = MovementState.Dig;
            Dig_Common(Direction.Down);
            // The callback chains another downward dig when Down is still held, and otherwise ends
            // the dig.
            AutoMoveY(Mathf.Round(transform.position.y - 1.12f), () =>
            {
                if (!TryGoAutoMoveYAgain())
                {
                    OnDigEnd(false);
                }
            });
        }
    }

    #endregion



    public float moveSpeed = 2f;

    public Vector2 moveVector = new Vector2(2, 0);

    #region Automove

    /// <summary>
    /// Both teleport exactly one unit and make the body kinematic; it stays kinematic until a dig
    /// end or EndFly turns it dynamic again.
    /// </summary>
    public void ForceFly()
    {
        rigidbody2D.isKinematic = true;
        transform.position += Vector3.up;
    }

    public void ForceFall()
    {
        rigidbody2D.isKinematic = true;
        transform.position += Vector3.down;
    }

    /// <summary>
    /// Locks input and stores the current direction as the one to continue with, then moves to x at
    /// the given speed and runs the callback when done.
    /// </summary>
    public void AutoMoveX(float pos, float speed, Action callback = null)
    {
        inputIgnore = true;
        curIgonoreDirection = curDirection;
        StartCoroutine(AutoMoveXCoroutine(speed, pos, callback));
    }

    /// <summary>
    /// Always moves downward at DigSpeed, since the coroutine's up flag is passed as false.
    /// </summary>
    public void AutoMoveY(float pos, Action callback = null)
    {
        inputIgnore = true;
        StartCoroutine(AutoMoveYCoroutine(false, DigSpeed, pos, callback));
    }

    bool IsMapBorder()
    {
        return (transform.position.x < 1 && oldDirection == Direction.Left || transform.position.x > 50 && oldDirection == Direction.Right);
    }

    /// <summary>
    /// Each frame it sets a constant horizontal velocity until the dog is within 0.1 of the target
    /// or has passed it, updating the dig reveal if one is active. Then it finishes the dug block:
    /// it frees or wakes what the block contains, spawns an enemy if one is hidden there, counts
    /// achievements and destroys the block. It clears velocity and dig visuals and runs the
    /// callback. Only after the callback is the map cell deleted and saved.
    /// </summary>
    IEnumerator AutoMoveXCoroutine(float speed, float pos, Action callback)
    {
        // movingLeft is true when the target lies to the left (pos is smaller than x). It is used
        // only as the overshoot test below.
        bool movingLeft = transform.position.x > pos;

        // The inverse distance turns travel into a 0..1 progress value. When the target is within
        // 0.1 the loop never runs, so a zero distance never reaches the progress code.
        float totalMoveX = Mathf.Abs(transform.position.x - pos);
        float totalMoveXk = 1f / totalMoveX;

        bool epsilonDelta = totalMoveX > 0.1f;

        bool move = epsilonDelta;

        // Like movingLeft, this sign follows the real direction: 2.0 to 3.0 at speed 2 gives
        // +2, and 2.0 to 1.0 gives -2.
        float targetMoveSpeed = pos > transform.position.x ? speed : -speed;

        // The reveal effect runs only for dig-speed moves that have a move part and only in the
        // Dig state; walking to a cell centre skips it.
        bool opacityCheck = speed == DigSpeed && _digMovePartScript != null;

        Vector2 targetMoveSpeedV = new Vector2(targetMoveSpeed, 0);

        System.Action opacityAction;
        if (opacityCheck && state == MovementState.Dig)
        {
            opacityAction = () =>
            {
                AutoMove_DigOpacity(totalMoveX, pos, transform.position.x, totalMoveXk);
            };
        }
        else
        {
            opacityAction = () => { };
        }

        // A top door being dug sideways has its hole edges switched off before the move starts.
        if (_digObject != null)
        {
            var digBlock = Singleton<MapController>.Instance.getBC(_digObject.Position);
            if (digBlock.IsTopDoor)
            {
                (digBlock as TopBlockController).SetHoleEdgeLeft(false);
                (digBlock as TopBlockController).SetHoleEdgeRight(false);
            }
        }

        while (move)
        {
            // Velocity is set again only after something else changed it, such as a collision, so
            // it stays constant during the move.
            if (!Mathf.Approximately(rigidbody2D.velocity.x, targetMoveSpeed))
            {
                rigidbody2D.velocity = targetMoveSpeedV;
            }
            opacityAction();


            epsilonDelta = Mathf.Abs(transform.position.x - pos) > 0.1f;
            move = epsilonDelta;

            // Passing the target ends the move even if the dog is still more than 0.1 away, so a
            // fast frame cannot overshoot.
            if (movingLeft && pos > transform.position.x || !movingLeft && pos < transform.position.x)
            {
                move = false;
            }
            // One movement check per rendered frame.
            yield return null;
        }


        DBDataUBlock block = null;
        // Coordinates are captured as absolute whole numbers before the block is destroyed; a
        // block at (5, −3) is recorded as (5, 3).
        Vector2D deleteBlock = _digObject == null ? null : new Vector2D((int)Mathf.Abs(_digObject.Position.x), (int)Mathf.Abs(_digObject.Position.y));
        if(_digObject)
        {
            block = _digObject.Element;
            if (_digObject.ContainObject)
            {
                ItemBehaviour ib = _digObject.ContainObject.GetComponent<ItemBehaviour>();
                if (ib == null)
                {
                    BoxBehaviour bb = _digObject.ContainObject.GetComponent<BoxBehaviour>();
                    if (bb != null)
                    {
                        bb.WakeUp();
                    }
                }
                else
                {
                    if (ib.setItemLayerWhenDig)
                    {
                        ib.Disappear();
                    }
                    if (ib.state == ItemBehaviour.ItemState.Disappeared || ib.state == ItemBehaviour.ItemState.Free)
                    {
                        ib.SetIsContainedFalse(true, false);
                    }
                    // Uncovering an action scroll that was shown by energy stops the dog through
                    // JustStopDog.
                    if (ib.useableItem != null && ib.useableItem is ActionScrollBehaviour && ib.ShowedByEnergy)
                    {
                        JustStopDog();
                    }
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 1);
                }
            }
            // A block marked as holding an enemy releases it, already following the dog.
            if (EnemiesController.Instance.IsEnemyBlock(_digObject.Position))
            {
                EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
            }
            _digObject.gameObject.SetActive(false);
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);
            _digObject.Destroy();
        }

        rigidbody2D.velocity = Vector2.zero;
        AutoMove_MovePartCheck();
        AutoMove_ItemInDigCheck();

        // The Undefined neighbour is the cell the dog now stands in. A top door there gets its
        // hole sprite updated and its collider turned off.
        var b = _neighbourBlock[Direction.Undefined].BC;
        if (b != null && b.IsTopDoor)
        {
            b.Cast<TopBlockController>().UpdateHoleSprite();
            b.Cast<TopBlockController>().DisableCollider();
        }

        // Runs before the map deletion below, so a chained dig starts first and the deletion still
        // uses the coordinates captured earlier.
        if (callback != null)
            callback();

        if(deleteBlock != null)
        Singleton<MapController>.Instance.DeleteAndSaveNeightBlocks(deleteBlock.x, deleteBlock.y, 1, block);
    }

    /// <summary>
    /// When the direction held during the dig still equals the one being dug, it chains the next
    /// dig if CheckDig allows it. If CheckDig refuses, it ends the dig to idle and returns false,
    /// so the caller's OnDigEnd(false) follows as well. A different held direction returns false
    /// without ending anything here.
    /// </summary>
    bool TryGoAutoMoveXAgain()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return false;
        }

        if (curIgonoreDirection == curDirection)
        {
            if (CheckDig(curDirection))
            {
                StartDig(curDirection);
                return true;
            }

            OnDigEnd(true);
        }

        return false;
    }

    /// <summary>
    /// Works like TryGoAutoMoveXAgain for downward digging: it chains only while Down is still held
    /// and CheckDig allows it.
    /// </summary>
    bool TryGoAutoMoveYAgain()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return false;
        }

        if (curIgonoreDirection == Direction.Down)
        {
            if (CheckDig(Direction.Down))
            {
                StartDig(Direction.Down);
                return true;
            }
            OnDigEnd(true);
        }

        return false;
    }

    /// <summary>
    /// Moves vertically toward _moveToY until within 0.1 or past it, then finishes the dug block in
    /// the same way as the horizontal coroutine. _digObject must be set before it starts.
    /// </summary>
    IEnumerator AutoMoveYCoroutine(bool up, float speed, float _moveToY, Action callback)
    {
        float totalMoveY = Mathf.Abs(transform.position.y - _moveToY);
        float totalMoveYk = 1f / totalMoveY;

        bool epsilonDelta = totalMoveY > 0.1f;

        bool move = epsilonDelta && ((up && transform.position.y < _moveToY) || (!up && transform.position.y > _moveToY));
        
        // Starting above y = 0.8 adds 0.06 to the speed. Because the speed then no longer equals
        // DigSpeed, the reveal effect is skipped for that first dig from the surface.
        if(transform.position.y > 0.8f)
        {
            speed += 0.06f;
        }

        float targetSpeed = up ? speed : -speed;
        bool opacityCheck = speed == DigSpeed && _digMovePartScript != null;
        System.Action opacityAction;
        if (opacityCheck)
        {
            opacityAction = () =>
            {
                AutoMove_DigOpacity(totalMoveY, _moveToY, transform.position.y, totalMoveYk);
            };
        }
        else
        {
            opacityAction = () => { };
        }

        float startTime = Time.time;

        float startPosY = transform.position.y;

        // For a top door, both hole edges are switched on and the block's top shadow is swapped
        // for its shadow mask while the dog passes through.
        var digBlock = Singleton<MapController>.Instance.getBC(_digObject.Position);

        if (digBlock.IsTopDoor)
        {
            digBlock.Cast<TopBlockController>().SetHoleEdgeLeft(true);
            digBlock.Cast<TopBlockController>().SetHoleEdgeRight(true);
            _digObject.TopShadow.gameObject.SetActive(false);
            _digObject.TopShadowMask.gameObject.SetActive(true);
        }
        Vector2 targetMoveSpeedV = new Vector2(0, targetSpeed);
        while (move)
        {
            if (!Mathf.Approximately(rigidbody2D.velocity.y, targetSpeed))
            {
                // Velocity and gravity are set only below y = 1.3.
                if(transform.position.y < 1.3)
                {
                    Vector2 swipeDirection = TouchBehaviour.Instance.delta.normalized;
                    if (up && swipeDirection.y > 0)
                    {
                        targetMoveSpeedV = swipeDirection * targetSpeed;
                    }
                    else
                    {
                        targetMoveSpeedV = new Vector2(0, targetSpeed);
                    }

                    rigidbody2D.gravityScale = 0;
                    rigidbody2D.velocity = targetMoveSpeedV;
                }
            }
            opacityAction();

            // The move ends within 0.1 of the target or once the dog is past it in the direction
            // of travel.
            epsilonDelta = Mathf.Abs(transform.position.y - _moveToY) > 0.1f;
            var moveToY = ((up && transform.position.y < _moveToY) || (!up && transform.position.y > _moveToY));

            move = epsilonDelta && moveToY;
            if (up && _moveToY < transform.position.y || !up && _moveToY > transform.position.y)
            {
                move = false;
            }
            else
            {
                startPosY = transform.position.y;
            }
            yield return null;
        }

        Vector2D deleteBlock = _digObject == null ? null : new Vector2D((int)Mathf.Abs(_digObject.Position.x), (int)Mathf.Abs(_digObject.Position.y));
        var block = _digObject.Element;
        if ((bool)_digObject)
        {
            if (_digObject.ContainObject)
            {
                ItemBehaviour ib = _digObject.ContainObject.GetComponent<ItemBehaviour>();
                if (ib == null)
                {

                    BoxBehaviour bb = _digObject.ContainObject.GetComponent<BoxBehaviour>();
                    if (bb != null)
                    {
                        bb.WakeUp();
                    }
                }
                else
                {
                    if (ib.setItemLayerWhenDig)
                    {
                        ib.Disappear();
                    }
                    if (ib.state == ItemBehaviour.ItemState.Disappeared || ib.state == ItemBehaviour.ItemState.Free)
                    {
                        ib.SetIsContainedFalse(true, false);
                    }
                    if (ib.useableItem != null && ib.useableItem is ActionScrollBehaviour && ib.ShowedByEnergy)
                    {
                        JustStopDog();
                    }
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 1);
                }
            }
            if(EnemiesController.Instance.IsEnemyBlock(_digObject.Position))
            {
                EnemiesController.Instance.SpawnInCellEnemy(_digObject.Position, EnemyState.Follow);
            }
            _digObject.gameObject.SetActive(false);
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);
            _digObject.Destroy();
        }



        // After finishing, velocity is cleared and dig visuals removed. A top door gets its hole
        // sprite updated and its collider turned off, then the callback and the map deletion run
        // in the same order as in the horizontal coroutine.
        rigidbody2D.velocity = Vector2.zero;
        AutoMove_MovePartCheck();
        AutoMove_ItemInDigCheck();
        

        if(digBlock.IsTopDoor)
        {
            digBlock.Cast<TopBlockController>().UpdateHoleSprite();
            digBlock.Cast<TopBlockController>().DisableCollider();
        }


        if (callback != null)
            callback();

        if(deleteBlock != null)
        Singleton<MapController>.Instance.DeleteAndSaveNeightBlocks(deleteBlock.x, deleteBlock.y, 1, block);
    }

    #endregion


    /// <summary>
    /// Shared start of every dig: dig sound, input lock, Dig state, food request and dig animation.
    /// It makes the body kinematic so the coroutines control position. It asks MapController to
    /// prepare the block, its moving part and the blocks to update, then shapes the moving part and
    /// the neighbouring fills around the hole.
    /// </summary>
    void Dig_Common(Direction direction)
    {
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.DIG);

        inputIgnore = true;
        state = MovementState.Dig;
        DecreaseFood(RequestFoodDecreaseArgs.RequstType.Dig);
        if (direction == Direction.Left || direction == Direction.Right)
        {
            sideDigAnim.SetActive(true);
            sideDigAnim.transform.localScale = new Vector3((direction == Direction.Right ? 1 : -1), 1, 1);
            dogAnimator.ShowAnimation(DogAnimations.Dig, curDirection == Direction.Left, true);
        }
        else
        {
            downDigAnim.SetActive(true);
            dogAnimator.ShowAnimation(DogAnimations.DigDown, dogAnimator.FlippedNow(), true);
        }
        rigidbody2D.isKinematic = true;


        // DigBlock may replace _digObject through the ref argument, and it fills the item, moving
        // part and update lists that the coroutines and cleanup methods read later.
        Singleton<MapController>.Instance.DigBlock(
            ref _digObject,
            out _itemInDigObject,
            out _digMovePart,
            out updateWhileList,
            out updateAfterList,
            direction,
            false,
            true
            );

        _digMovePartScript = _digMovePart.GetComponent<MoveBlockBehaviour>();

        // Down rotates the moving part and Left mirrors it; Right keeps the default orientation.
        switch (direction)
        {
            case Direction.Down:
                _digMovePartScript.SetRotation(-1);
                break;
            case Direction.Left:
                _digMovePartScript.SetScaleX(-1);
                break;
        }

        // For each empty block in the update list, the offset from the moving part decides which
        // side needs an anti-cutoff edge. A vertical offset over 0.1 picks top or bottom;
        // otherwise a horizontal offset picks by side, checking the cell above that block.
        if (updateWhileList != null)
        {
            foreach (var block in updateWhileList)
            {
                if (block.IsEmpty)
                {
                    var dx = block.transform.position.x - _digMovePart.transform.position.x;
                    bool valX = Mathf.Abs(dx) > 0.1f;
                    var dy = block.transform.position.y - _digMovePart.transform.position.y;
                    bool valY = Mathf.Abs(dy) > 0.1f;
                    if (valY)
                    {
                        if (dy > 0)
                        {
                            var down_block = Singleton<MapController>.Instance.getBC(block.Position);
                            if (down_block == null || down_block.IsEmpty)
                            {
                                _digMovePartScript.SetAntiCutoffTop();
                            }
                        }
                        else
                        {
                            var down_block = Singleton<MapController>.Instance.getBC(block.Position);
                            if (down_block == null || down_block.IsEmpty)
                            {
                                _digMovePartScript.SetAntiCutoffBottom();
                            }
                        }
                    }
                    else if (valX)
                    {
                        if (dx < 0)
                        {
                            var down_block = Singleton<MapController>.Instance.getBC(block.Position + Vector2.up);
                            if (down_block == null || down_block.IsEmpty)
                            {
                                _digMovePartScript.SetAntiCutoffBottom();
                            }
                        }
                        else
                        {
                            var down_block =  Singleton<MapController>.Instance.getBC(block.Position + Vector2.up);
                            if (down_block == null || down_block.IsEmpty)
                            {
                                _digMovePartScript.SetAntiCutoffTop();
                            }
                        }
                    }
                }
            }
        }

        // Sets border and fill pieces around the dug cell from which neighbours are filled, so the
        // hole's edges join the surrounding blocks.
        var m = Singleton<MapController>.Instance;
        switch (direction)
        {
            case Direction.Down:
                // For a down dig: if the cells to the left and up-left are both filled, the moving
                // part gets an inner top-left corner. An empty left cell hides the dug block's
                // left-top fill, and a filled left cell under an empty up-left cell hides its own
                // right-top fill. The right side mirrors this.
                var left = m.getBC(_digObject.Position - Vector2.right);
                var upleft = m.getBC(_digObject.Position + new Vector2(-1, 1));
                if (left != null && upleft != null && !upleft.IsEmpty && !left.IsEmpty)
                {
                        _digMovePartScript.SetTopLeftInnerBorder();
                }
                if (left == null || left.IsEmpty)
                {
                    _digObject.SetLeftTopFill(false);
                }
                if (left != null && !left.IsEmpty)
                {
                    if (upleft == null || upleft.IsEmpty)
                    {
                        ((FilledBlockController)left).SetRightTopFill(false);
                    }
                }

                var right = m.getBC(_digObject.Position + Vector2.right);
                var upright = m.getBC(_digObject.Position + new Vector2(1, 1));
                if (right != null && upright != null && !upright.IsEmpty && !right.IsEmpty)
                {
                    _digMovePartScript.SetTopRightInnerBorder();
                }
                if (right == null || right.IsEmpty)
                {
                    _digObject.SetRightTopFill(false);
                }
                if (right != null && !right.IsEmpty)
                {
                    if (upright == null || upright.IsEmpty)
                    {
                        ((FilledBlockController)right).SetLeftTopFill(false);
                    }
                }
                break;

            // For a left dig the checks use the column at +1 x, the side the dog comes from.
            // Because the moving part is mirrored for Left, the same left-side setters are used as
            // for Right.
            case Direction.Left:
                var upU = m.getBC(_digObject.Position + new Vector2(0, 1));
                var upULeft = m.getBC(_digObject.Position + new Vector2(1, 1));
                if (upU != null && upULeft != null && !upU.IsEmpty && !upULeft.IsEmpty)
                {
                    _digMovePartScript.SetLeftTopInnerBorder();
                }
                if (upU == null || upU.IsEmpty)
                {
                    _digObject.SetRightTopFill(false);
                }
                
                var downB = m.getBC(_digObject.Position - new Vector2(0, 1));
                var downBLeft = m.getBC(_digObject.Position + new Vector2(1, -1));
                if (downB != null && downBLeft != null && !downB.IsEmpty && !downBLeft.IsEmpty)
                {
                    _digMovePartScript.SetLeftBottomInnerBorder();
                }
                if (downB == null || downB.IsEmpty)
                {
                    _digObject.SetRightBottomFill(false);
                }
                break;
            // For a right dig the checks use the column at −1 x, toward the dog, both above and
            // below.
            case Direction.Right:
                var upUR = m.getBC(_digObject.Position + new Vector2(0, 1));
                var upURight = m.getBC(_digObject.Position + new Vector2(-1, 1));
                if (upUR != null && upURight != null && !upUR.IsEmpty && !upURight.IsEmpty)
                {
                    _digMovePartScript.SetLeftTopInnerBorder();
                }
                if (upUR == null || upUR.IsEmpty)
                {
                    _digObject.SetLeftTopFill(false);
                }

                var downBR = m.getBC(_digObject.Position - new Vector2(0, 1));
                var downBRight = m.getBC(_digObject.Position + new Vector2(-1, -1));
                if (downBR != null && downBRight != null && !downBR.IsEmpty && !downBRight.IsEmpty)
                {
                    _digMovePartScript.SetLeftBottomInnerBorder();
                }
                if (downBR == null || downBR.IsEmpty)
                {
                    _digObject.SetLeftBottomFill(false);
                }
                break;
        }

        // The target is cleared once the dig has started.
        wantedBlock = Vector2.zero;
    }

    private MoveBlockBehaviour _digMovePartScript;

    /// <summary>
    /// updateWhileList holds blocks whose fill changes gradually during the dig; updateAfterList
    /// holds blocks refreshed once the dig completes.
    /// </summary>
    private List<BlockController> updateWhileList;
    private List<BlockController> updateAfterList;

    /// <summary>
    /// Progress is the share of the distance already covered. For example, with a total of 1 and
    /// 0.25 left, the moving part gets 0.75 and each block's sub-fill gets the remaining 0.25.
    /// </summary>
    void AutoMove_DigOpacity(float totalMove, float moveToPosition, float currentPosition, float totalMoveK)
    {
        float val = Mathf.Abs(moveToPosition - currentPosition) * totalMoveK;
        _digMovePartScript.SetMoveBlockValue((totalMove - Mathf.Abs(moveToPosition - currentPosition)) * totalMoveK);
        if (updateWhileList != null)
        {
            foreach (var block in updateWhileList)
            {
                block.UpdateSubFill(val);
            }
        }
    }

    /// <summary>
    /// Sets every progressively updated block's sub-fill to 0, the value the reveal reaches at the
    /// end of a move.
    /// </summary>
    public void AutoMove_DigOpacityForceFill()
    {
        if (updateWhileList != null)
        {
            foreach (var block in updateWhileList)
            {
                block.UpdateSubFill(0);
            }
        }
    }

    /// <summary>
    /// Returns at once when no moving part exists, so calling it twice is harmless. Otherwise it
    /// destroys the moving part and refreshes the after-list blocks and the now-empty blocks of the
    /// while-list. Then it removes the sub-fill from every while-list block.
    /// </summary>
    public void AutoMove_MovePartCheck()
    {
        if (_digMovePart == null)
        {
            return;
        }

        _digMovePartScript.OnForceDestroy();
        Destroy(_digMovePart);
        _digMovePart = null;
        _digMovePartScript = null;
        if (updateAfterList != null)
        {
            Singleton<MapController>.Instance.UpdateBlocks(updateAfterList);
        }
        if (updateWhileList != null)
        {
            List<BlockController> list = new List<BlockController>();
            foreach (var block in updateWhileList)
            {
                if(block.IsEmpty)
                {
                    list.Add(block);
                }
            }
            Singleton<MapController>.Instance.UpdateBlocks(list);
            foreach (var block in updateWhileList)
            {
                block.UnsetSubFill();
            }
        }
    }

    ItemBehaviour _itemInDigObject;

    /// <summary>
    /// Clears the reference to the item found in the dug block, so the next dig starts without one.
    /// </summary>
    public void AutoMove_ItemInDigCheck()
    {
        if (!_itemInDigObject)
        {
            return;
        }

        var ibs = _itemInDigObject.GetComponent<ItemBehaviour>();

        _itemInDigObject = null;
    }

    public bool IsFacingRight()
    {
        return !dogAnimator.FlippedNow();
    }

    /// <summary>
    /// The surface starts above y = 0.5 here, unlike the 0.9 and 1 thresholds used for climbing and
    /// grounding.
    /// </summary>
    public bool OnTopSurface()
    {
        return transform.position.y > 0.5;
    }

    /// <summary>
    /// Requests a stop for a reason. Repeating the pending reason does nothing, and a pending Death
    /// is never replaced. Sending Undefined halts input-driven motion. The stop completes at once
    /// when the dog is already still (unless forceWaitEvent is set) or is Idle or Run, since
    /// &amp;&amp; binds tighter than ||. Otherwise OnStop completes it later.
    /// </summary>
    public void StopDog(DogStopReason reason, bool forceWaitEvent = false)
    {
        if (stopDog && stopReason == reason)
        {
            return;
        }

        if (stopDog && stopReason != reason && stopReason == DogStopReason.Death)
        {
            return;
        }

        stopReason = reason;
        stopDog = true;

        UpdateState(curDirection, Direction.Undefined);


        if (!forceWaitEvent && rigidbody2D.velocity.magnitude < 0.01f || state == MovementState.Idle || state == MovementState.Run)
        {
            OnStopMethod();
        }
    }

    public bool InAir()
    {
        return !IsGrounded();
    }

    /// <summary>
    /// Runs on OnStop, and directly from StopDog or CancelStopDog. It does anything only when a
    /// stop is pending: it clears the request, stills the dog as Idle, then finishes sleep or
    /// death, or for Just replays a release to Undefined.
    /// </summary>
    void OnStopMethod()
    {
        if(!stopDog)
        {
            return;
        }

        stopDog = false;

        rigidbody2D.velocity = Vector2.zero;

        state = MovementState.Idle;

        switch (stopReason)
        {
            case DogStopReason.Sleep:
                Singleton<SleepController>.Instance.FinishBlockedSleep();
                break;
            case DogStopReason.Death:
                Singleton<DeathContoller>.Instance.FinishDie();
                break;
            case DogStopReason.Just:
                JustStopDog();
                break;
        }
    }

    /// <summary>
    /// Returns the climbing distance not yet charged and marks it charged. For example, a mark at
    /// (0, −5) and a last position of (0, −2) give 3, and the next call gives 0 until the dog flies
    /// further.
    /// </summary>
    public float GetClimbFood()
    {
        float res = Vector2.Distance(lastFoodFlyCoords, lastFlyPosition);
        lastFoodFlyCoords = lastFlyPosition;
        return res;
    }

    /// <summary>
    /// Replays a touch release even while a window is open, stopping running and switching to idle
    /// or sleep.
    /// </summary>
    public void JustStopDog()
    {
        UpdateDogState(curDirection, Direction.Undefined, true);
    }

    /// <summary>
    /// Completes a pending Just stop immediately instead of waiting for the dog to come to rest;
    /// stops for other reasons are left pending.
    /// </summary>
    public void CancelStopDog()
    {
        if(stopDog && stopReason == DogStopReason.Just)
        {
            OnStopMethod();
        }
    }
}
