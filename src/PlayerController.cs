/*
 * Controls the player body: it restores the saved position, keeps the fear bar updated from depth
 * and the nearest fire, turns movement events into food and health costs, and handles eating at
 * home, sleep, death, respawn and poison. Awake and Init place the body at startPosition when
 * parameter 900 is absent, and otherwise at the stored x and y. Save writes the position back to
 * parameters 900 and 1000 through DBController. A coroutine started in Start recomputes fear every
 * 0.1 s. Sleep and Die hide the body at SleepController.CameraPosition, and Spawn makes it visible
 * and physical again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : Singleton<PlayerController>
{
    private const string PLAYER_KEY = "PlayerController";
    public DogBehaviour Movement;
    public float FoodPerBlock;
    public float ScarePerBlock;
    public float StoneHpDegree = -15f;
    private Rigidbody2D _rigidBody2d;
    public Vector3 startPosition;
    public LightController lightController;
    /// <summary>
    /// Cached rows for the stored x (900) and y (1000), reused by Save so a loaded row is written
    /// back rather than replaced by a new DBParametrData.
    /// </summary>
    private DBParametrData dataX;
    private DBParametrData dataY;

    public Rigidbody2D rigidbody2D
    {
        // Looks up the Rigidbody2D once and keeps it in _rigidBody2d for later calls.
        get { return _rigidBody2d ?? (_rigidBody2d = GetComponent<Rigidbody2D>()); }
    }

    public PlayerController()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns the current y with the x of the map cell half a unit to the right of the player; z
    /// stays 0.
    /// </summary>
    public Vector3 GetPosOfCell()
    {
        return new Vector3
        {
            y = transform.position.y,
            x = MapController.Instance.getBC(transform.position + new Vector3(0.5f, 0)).Position.x
        };
    }

    public void Init()
    {
        // With no saved position the body starts at startPosition and becomes Dynamic, undoing the
        // Kinematic mode that Awake set.
        if(DBController.Instance.GetParamData(900) == null)
        {
            transform.position = startPosition;
            SetScare(startPosition);
            rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }

        dataX = DBController.Instance.GetParamData(900);
        dataY = DBController.Instance.GetParamData(1000);

        if (dataX == null)
        {
            transform.position = startPosition;
        }
        else
        {
            // A dead player keeps its current position and skips the fear update below.
            if (DeathContoller.Instance.IsAlive == false) return;
            // Assumes parameter 1000 exists whenever 900 does, since dataY is not null-checked.
            transform.position = new Vector3(dataX.FloatValue, dataY.FloatValue, transform.position.z);

            Camera.main.gameObject.GetComponent<FollowBehaviour>().ForceSet();
        }
        SetScare(transform.position);
    }

    private void Awake()
    {
        Instance = this;
        if (DBController.Instance.GetParamData(900) == null)
        {
            transform.position = startPosition;
            rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
            SetScare(startPosition);
        }
    }

    private void OnEnable()
    {
        // These handlers are removed in OnDisable, so a disabled player takes no food or health
        // costs from Movement.
        Movement.RequestFoodDecrease += Movement_RequestFoodDecrease;
        Movement.RequestHealthDecrease += Movement_RequestHealthDecrease;
    }

    private void OnDisable()
    {
        Movement.RequestFoodDecrease -= Movement_RequestFoodDecrease;
        Movement.RequestHealthDecrease -= Movement_RequestHealthDecrease;
    }

    private void Start()
    {
        StartCoroutine(ScareCheck());
    }

    private IEnumerator ScareCheck()
    {
        var transform = this.transform;
        var pos = (Vector2) transform.position;
        // The first value comes from depth alone, before any fire is considered.
        ScareController.Instance.SetScare(Mathf.Max(0f, -pos.y/ScareController.Instance.Upgrader.GetMaxValue()));
        while (true)
        {
            // Depth uses the live transform, while the fire distance uses pos, which holds the
            // position read on the previous pass, 0.1 s earlier.
            SetScare(pos);
            pos = transform.position;
            yield return new WaitForSeconds(.1f);
        }
    }

    private void SetScare(Vector2 pos)
    {
        // Depth as a share of the upgrader's max value: at y = -30 with a max of 60 the value is
        // 0.5, and anything above ground gives 0.
        float value = Mathf.Max(0f, -transform.position.y / ScareController.Instance.Upgrader.GetMaxValue());
        var fire = lightController.GetNearestFire();
        if (fire != null)
        {
            var dist = Vector2.Distance(pos, fire.transform.position);

            // The cap at 1 applies only when a fire is found.
            if (value > 1f)
            {
                value = 1f;
            }
            // The closer the fire, the more is subtracted. At distance 2 with FactRange 8, 0.75
            // comes off, so 0.5 is clamped to 0. Beyond FactRange the term turns negative and
            // raises the value: distance 16 adds 1.
            value -= (1f - (dist / fire.FactRange));

            if (value < 0f)
            {
                value = 0f;
            }
        }
        ScareController.Instance.SetScare(value);
    }

    private void Movement_RequestFoodDecrease(object sender, DogBehaviour.RequestFoodDecreaseArgs e)
    {
        var value = 0f;
        // Multiplier per action, and any other type leaves it at 0 so no food is taken: with
        // FoodPerBlock 2, digging removes 4 food.
        switch (e.Type)
        {
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Climb:
                value = 1.5f;
                break;
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Run:
                value = 1f;
                break;
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Dig:
                value = 2f;
                break;
        }
        FoodController.Instance.AddFood(-FoodPerBlock * value);
    }

    private void Movement_RequestHealthDecrease(object sender, DogBehaviour.RequestHealthDecreaseArgs e)
    {
        switch (e.Type)
        {
            case DogBehaviour.RequestHealthDecreaseArgs.RequstType.Drop:
                {
                    // Only Drop is handled, and e.Value is added as given, so its sign decides
                    // whether health falls.
                    HealthController.Instance.AddHealth(e.Value);
                    break;
                }
        }
    }

    public void HomeEat(Animator buttonAnimator)
    {
        int money = MoneyController.Instance.Money;
        if (money <= 0)
        {
            return;
        }

        float value = FoodController.Instance.Upgrader.GetMaxValue() - FoodController.Instance.Value;
        Debug.Log("Food " + value);

        // Price of the food missing to the max; example: 40 missing at 0.5 per unit costs 20.
        int totalPrice = Mathf.RoundToInt(value * FoodController.Instance.homeEatPrice);
        Debug.Log("Денег надо " + totalPrice);

        // When money is short, all of it is spent and the food is cut to what it buys: 10 money at
        // 0.5 per unit gives 20 units.
        if (money < totalPrice)
        {
            totalPrice = money;
            value = totalPrice / FoodController.Instance.homeEatPrice;
        }

        MoneyController.Instance.AddMoney(-totalPrice);
        FoodController.Instance.AddFood(value);

        // The hide trigger fires only when the food value is exactly 1 after eating.
        if (FoodController.Instance.Value == 1)
        {
            buttonAnimator.SetTrigger("Hide");
        }
    }

    void SetToControllable()
    {
        rigidbody2D.isKinematic = false;
        transform.localScale = Vector3.one;
        Movement.dogAnimator.ShowIdle(Movement.dogAnimator.FlippedNow());
    }

    void SetToHidden()
    {
        rigidbody2D.isKinematic = true;
        // Kinematic keeps physics from moving the body while zero scale hides it.
        transform.localScale = Vector3.zero;
    }

    public void Sleep()
    {
        SetToHidden();
        transform.position = SleepController.Instance.CameraPosition;
    }

    public void Hide()
    {
        rigidbody2D.isKinematic = true;
    }

    public void Die()
    {
        // Poison stops first so no tick lands after health is refilled.
        DeactivePoison();
        FoodController.Instance.AddFood(FoodController.Instance.Upgrader.GetMaxValue());
        HealthController.Instance.AddHealth(HealthController.Instance.Upgrader.GetMaxValue());
        SetToHidden();
        transform.position = SleepController.Instance.CameraPosition;
    }

    public void Spawn()
    {
        // Restores only physics, scale and the idle pose; the position stays where Sleep or Die
        // left it.
        SetToControllable();
    }

    public void Save()
    {
        Vector2 pos = transform.position;

        // Loads the rows if Init did not, then creates them when the database has none.
        if (dataX == null) dataX = DBController.Instance.GetParamData(900);
        if (dataY == null) dataY = DBController.Instance.GetParamData(1000);

        if (dataX == null) dataX = new DBParametrData(900);
        if (dataY == null) dataY = new DBParametrData(1000);

        // Writes only when the value changed or the row's OID is 0, so an unmoved, already stored
        // position costs no write.
        if (dataX.FloatValue != pos.x || dataX.OID == 0)
        {
            dataX.FloatValue = pos.x;
            DBController.Instance.AddObject<DBParametrData>(dataX);
        }

        if (dataY.FloatValue != pos.y || dataY.OID == 0)
        {
            dataY.FloatValue = pos.y;
            DBController.Instance.AddObject<DBParametrData>(dataY);
        }
    }

    public bool OnSurface()
    {
        // A rounded y above 0 counts as surface: y 0.6 rounds to 1 and counts, y 0.4 rounds to 0
        // and does not.
        return Mathf.RoundToInt(transform.position.y) > 0;
    }

    public void NewSave()
    {
        Save();
    }

    /// <summary>
    /// Handles of running and finished poison coroutines, kept until DeactivePoison clears them.
    /// </summary>
    private List<Coroutine> poisonEffects = new List<Coroutine>();
    public void SetPoison(float timeActive, float deltaTime, float damag)
    {
        // Every poison is tracked, so a new one runs beside an earlier one and both can be stopped.
        poisonEffects.Add(StartCoroutine(PoisonActive(timeActive, deltaTime, damag)));
    }

    public void DeactivePoison()
    {
        foreach (Coroutine poisonEffect in poisonEffects) StopCoroutine(poisonEffect);
        poisonEffects.Clear();
    }

    IEnumerator PoisonActive(float timeActive, float deltaTime, float damag)
    {
        float timeStart = Time.time;
        // Damage lands at once and then every deltaTime until timeActive has passed: timeActive 3
        // with deltaTime 1 gives about three ticks, at 0, 1 and 2 s.
        while(timeStart + timeActive > Time.time)
        {
            HealthController.Instance.AddHealth(-damag);

            yield return new WaitForSeconds(deltaTime);
        }
    }
}
