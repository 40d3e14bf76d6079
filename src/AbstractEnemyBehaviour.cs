/*
 * Base enemy logic: a state field that Update uses to call the subclass's Follow in moving states,
 * health and attack damage, and saving of state and position into a DBDataEnemy record.
 * SetStateForce is the path for changes with side effects: it restores the head when leaving Dig
 * and starts the state's sound. Wake-up, bite and mood changes go to the paired animator, whose
 * callbacks call back OnByteDog and SetStateForce.
 */
using UnityEngine;

public abstract class AbstractEnemyBehaviour : MonoBehaviour, Healthable
{
    public AbstractEnemyAnimator animator;

    private DBDataEnemy _data;
    public DBDataEnemy data { get { return _data; } set { _data = value; } }

    public EnemyState state = EnemyState.Sleep;
    public float health = 1.00f;

    public float AttackDamage;

    /// <summary>
    /// Shared mask of the Map and Stones layers, rewritten by every enemy's Start; e.g. layers 8
    /// and 9 give 256 + 512 = 768.
    /// </summary>
    public static int _mapLayerMask;

    /// <summary>
    /// Sets the state directly, so SetStateForce's awake sound is not played here.
    /// </summary>
    public virtual void WakeUp()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }

        if (state != EnemyState.Sleep)
            return;
        
        animator.PlayWakeUpAnim();
        state = EnemyState.WakingUp;
    }

    public virtual void ShowStats()
    {
        StatsController.instance.ShowEnemyStatAnim();
    }

    public void Start()
    {
        _mapLayerMask = (1 << LayerMask.NameToLayer("Map")) + (1 << LayerMask.NameToLayer("Stones"));
    }

    /// <summary>
    /// Sleep and AgressiveFollow do nothing; WakingUp, Bite and GoToSleep match no case and also do
    /// nothing.
    /// </summary>
    public virtual void Update()
    {
        switch (state)
        {
            case EnemyState.Sleep:
                return;
            case EnemyState.Follow:
            case EnemyState.GoOut:
            case EnemyState.TestGo:
            case EnemyState.Dig:
            case EnemyState.FollowToCell:
                Follow();
                break;
            case EnemyState.AgressiveFollow:
                break;
        }
    }

    /// <summary>
    /// A partial save skips an enemy that was saved asleep and still sleeps.
    /// </summary>
    public virtual void Save(bool full)
    {
        if(!full && data.state == EnemyState.Sleep && state == EnemyState.Sleep) 
            return;
        data.state = state;
        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;
        Singleton<DBController>.Instance.AddObject<DBDataEnemy>(data, false);
    }

    public virtual void DigBlock(Vector2 v)
    {
    }

    public virtual void Attack()
    {
        if (state != EnemyState.Follow && state != EnemyState.FollowToCell)
            return;
        // Bite is set first so the attack sound starts; the bite animation's completion then calls
        // OnByteDog.
        SetStateForce(EnemyState.Bite);
        animator.PlayByteAnim();
    }

    public void OnByteDog()
    {
        // Damage is applied to the player's health as a negative amount.
        Singleton<HealthController>.Instance.AddHealth(-AttackDamage);
    }

    public abstract void Follow();

    public abstract bool isFlying();

    public virtual void SetStateForce(EnemyState state)
    {
        if(this.state == EnemyState.Dig && state != EnemyState.Dig)
        animator.EnableHead();
        
        this.state = state;
        switch (state)
        {
            case EnemyState.Sleep:
                animator.StopSound();
                break;
            case EnemyState.WakingUp:
                animator.PlayAudioAwake();
                break;
            case EnemyState.Follow:
            case EnemyState.GoOut:
            case EnemyState.GoToSleep:
            case EnemyState.TestGo:
            case EnemyState.FollowToCell:
                animator.PlayAudioMove();
                break;
            case EnemyState.Bite:
                animator.PlayAudioATTACK();
                break;
            case EnemyState.Dig:
                animator.PlayAudioDIG();
                break;
            default:
                // The new state is already stored when an unhandled one, such as AgressiveFollow
                // or Sleep-free others, throws here.
                throw new System.ArgumentOutOfRangeException("state", state, null);
        }
    }

    public void AddHealth(float value)
    {
        health += value;
        // Zero counts as dead; e.g. health 1 with value -1 reaches 0 and Kill runs.
        if (health <= 0)
        {
            Kill();
        }
    }

    private void Kill()
    {
        EnemiesController.Instance.OnKillEnemy(this);
    }

    public void BecomeAgressive()
    {
        VibroController.Vibro();
        animator.BecomeAgressive();
    }

    public void BecomePassive()
    {
        animator.BecomePassive();
    }
}
