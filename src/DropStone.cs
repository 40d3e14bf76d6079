/*
 * Simulates a round stone that rests inside the terrain with no collider and no gravity.
 * ShakeAndDrop jiggles its sprite, then Drop digs out the filled block under it and switches it
 * into a falling physics body. SetToUndropState and SetToDropState flip the collider, gravity and
 * sorting together, and isDroppped records which state is current. Save reads that flag to decide
 * whether to write at all and which sign the stored Y gets. Any collision breaks the stone unless
 * noDestroy is set, and OnDestroy unregisters it from StonesController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropStoneBehaviour : BreakableMonoBehaviour
{
    public GameObject DropDustAnimation;
    public SpriteRenderer RendererGameObject;

    public DBDataStone data
    {
        get { return _data; }
        set { _data = value; }
    }

    public DBDataStone _data;

    public AudioDistanceSource audioSource;

    private bool isDroppped;

    private Collider2D _collider2D;
    private Rigidbody2D _rigidbody2D;

    public bool noDestroy;

    private bool sourceIsGeneration;

    private Rigidbody2D rigidbody2D
    {
        get { return _rigidbody2D ?? (_rigidbody2D = GetComponent<Rigidbody2D>()); }
    }

    private Collider2D collider2D
    {
        get { return _collider2D ?? (_collider2D = GetComponent<Collider2D>()); }
    }

    void Awake()
    {
        // These throws happen at spawn, so a prefab missing these references fails here rather
        // than later in Save or Drop.
        if (DropDustAnimation == null)
        {
            throw new NullReferenceException("DropDustAnimation");
        }

        if (RendererGameObject == null)
        {
            throw new NullReferenceException("RendererGameObject");
        }

        audioSource = GetComponent<AudioDistanceSource>();

        // The body stays asleep until ShakeAndDrop wakes it.
        rigidbody2D.Sleep();
    }

    /// <summary>
    /// With full false, a stone that has not dropped is skipped, so partial saves write only
    /// dropped stones.
    /// </summary>
    public void Save(bool full)
    {
        if (!full && !isDroppped)
        {
            return;
        }

        data.Sprite = RendererGameObject.sprite.name;
        data.Circle = true;
        data.PositionX = transform.position.x;
        data.noDestroy = noDestroy;
        // The two states store Y with opposite signs: a stone at y = -4 stores -4 once dropped and
        // 4 while undropped.
        if (isDroppped)
        {
            data.PositionY = transform.position.y;
        }
        else
        {
            data.PositionY = -transform.position.y;
        }

        DBController.Instance.AddObject<DBDataStone>(data, false);
    }

    public void OnDestroy()
    {
        StonesController.Instance.RemoveRoundStone(this);
    }

    public void SetToUndropState()
    {
        isDroppped = false;
        collider2D.enabled = false;
        rigidbody2D.Sleep();
        rigidbody2D.gravityScale = 0;
        RendererGameObject.sortingLayerName = "Items";
        RendererGameObject.sortingOrder = 0;
    }

    public void SetToDropState()
    {
        isDroppped = true;
        collider2D.enabled = true;
        rigidbody2D.WakeUp();
        rigidbody2D.gravityScale = 1;
        RendererGameObject.sortingLayerName = "Map";
        RendererGameObject.sortingOrder = 2;
    }

    private IEnumerator ShakeCoroutine()
    {
        audioSource.StartPlay(SoundsController.instance.GetSoundClip(AudioTypes.ROCK_START_FAll));

        DateTime startTime = DateTime.UtcNow;

        // Moving the start 3 seconds into the future keeps the elapsed time negative at first. A
        // generation-triggered shake therefore lasts about 6 seconds: after 1 s the elapsed time
        // is -2, and it reaches 3 only at 6 s.
        if (sourceIsGeneration)
            startTime = startTime.AddSeconds(3);

        while ((DateTime.UtcNow - startTime).TotalSeconds < 3)
        {
            Vector2 position = Vector2.zero;
            // Only the child renderer moves, on a circle of radius 0.05 at 25 rad/s, so the
            // physics body stays where it is.
            position.x = Mathf.Sin(Time.time*25)*0.05f;
            position.y = Mathf.Cos(Time.time*25)*0.05f;
            RendererGameObject.transform.localPosition = position;
            yield return null;
        }

        Drop();
    }

    private void Drop()
    {
        audioSource.StartPlay(SoundsController.instance.GetSoundClip(AudioTypes.ROCK_FALL));

        var dirtAnim = Instantiate(DropDustAnimation, transform.position, DropDustAnimation.transform.rotation);
        dirtAnim.SetActive(false);
        dirtAnim.SetActive(true);

        GameObject moveBlock;
        ItemBehaviour itemInBlock;

        FilledBlockController fbc = MapController.Instance.getBC(transform.position) as FilledBlockController;
        // With no filled block here, the method returns before SetToDropState, so the stone stays
        // undropped even though the fall sound and dust have already played.
        if (fbc == null)
        {
            return;
        }

        List<BlockController> updateWhile, updateAfter;

        // The last argument passes on whether the drop came from generation.
        MapController.Instance.DigBlock(ref fbc, out itemInBlock, out moveBlock, out updateWhile, out updateAfter, Direction.Undefined, true, true, sourceIsGeneration);

        fbc.gameObject.SetActive(false);

        SetToDropState();
    }

    public void ShakeAndDrop(bool sourceIsGeneration)
    {
        rigidbody2D.WakeUp();
        this.sourceIsGeneration = sourceIsGeneration;
        // Only drops that did not come from generation add achievement progress.
        if (!sourceIsGeneration)
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DROP_STONE, 1f);
        StartCoroutine(ShakeCoroutine());
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        PlayerController player = coll.gameObject.GetComponent<PlayerController>();
        // The player counts as hit only when the stone is more than 0.4 units above the player's
        // position and the buff check allows it.
        if (player != null && transform.position.y > coll.gameObject.transform.position.y + 0.4f &&
            BuffController.Instance.CanDamageByStoneAndTnt())
        {
            // The amount is |vy² / g| plus both circle radii, times StoneHpDegree. With vy = -6, g
            // = -9.81 and radii 0.5 and 0.3, that gives 3.67 + 0.8 = 4.47 times the degree.
            HealthController.Instance.AddHealth((Mathf.Abs(rigidbody2D.velocity.y*rigidbody2D.velocity.y/Physics2D.gravity.y) + GetComponent<CircleCollider2D>().radius + player.GetComponent<CircleCollider2D>().radius) * PlayerController.Instance.StoneHpDegree);
        }
        // Every collision, with any object, ends in Break.
        Break();
    }

    public override void Break()
    {
        // A noDestroy stone survives collisions and keeps its record.
        if (noDestroy)
        {
            return;
        }
        DBController.Instance.AddToDeletableList(data);
        MapController.Instance.PlayDustAnim(transform.position);
        StonesController.Instance.CreateStoneParts(transform.position);
        Destroy(gameObject);
    }
}

/// <summary>
/// The abstract Break lets round and square stones be broken through one base type.
/// </summary>
public abstract class BreakableMonoBehaviour : MonoBehaviour
{
    public abstract void Break();
}
