/*
 * Spawns bowl sprites from a reusable set and starts each one's animation after a delay. SpawnBowl
 * reuses an inactive bowl or instantiates a new one. It places the bowl and its first child (the
 * soup), freezes the Animator and queues a BowlEntry holding BowlTimer seconds. Update counts
 * every queued entry down, plays the "Bowl" state once its timer reaches zero, and drops finished
 * entries. The static instance is set in Awake, so it refers to the most recently woken spawner.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BowlSpawner : MonoBehaviour
{
    public static BowlSpawner instance;

    public GameObject bowlPrefab;

    /// <summary>
    /// Every bowl created so far, active or not; SpawnBowl hands out inactive ones again before
    /// instantiating more.
    /// </summary>
    private List<GameObject> bowls = new List<GameObject>();
    /// <summary>
    /// Bowls still waiting to start their animation; an entry leaves the list once its timer has
    /// run out.
    /// </summary>
    private List<BowlEntry> entries = new List<BowlEntry>();

    public float BowlTimer = 10f;

    private BowlEntry currentLookBowlEntry;

    void Awake()
    {
        instance = this;
    }

    public void SpawnBowl(Vector3 pos, Vector3 posSoup, bool flip, Quaternion rotation, Quaternion rotationSoup)
    {
        var curBowl = bowls.FirstOrDefault(o => !o.activeSelf);

        Animator anim = null;

        if (curBowl == null)
        {
            curBowl = InstanceBowl();
            curBowl.transform.SetParent(transform);
            curBowl.GetComponent<SpriteRenderer>().flipX = flip;
            curBowl.transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = flip;
            anim = curBowl.GetComponent<Animator>();
            entries.Add(new BowlEntry()
            {
                animator = anim,
                timer = BowlTimer
            });
            bowls.Add(curBowl);

        }
        else
        {
            curBowl.GetComponent<SpriteRenderer>().flipX = flip;
            anim = curBowl.GetComponent<Animator>();
            entries.Add(new BowlEntry()
            {
                animator = anim,
                timer = BowlTimer
            });
        }

        curBowl.SetActive(true);
        // Speed 0 holds the bowl on its first frame until Update starts the animation when the
        // timer ends.
        anim.speed = 0;

        // Resets the timer of the first entry with this animator; for the entry just added it
        // already equals BowlTimer.
        entries.FirstOrDefault(entry => entry.animator == anim).timer = BowlTimer;

        Transform bowl = curBowl.transform;

        bowl.gameObject.SetActive(true);

        // Parenting to miskTemplate makes the fixed offset relative to that template. Reparenting
        // to the spawner then keeps the resulting world position, because SetParent keeps world
        // position by default.
        bowl.SetParent(AutoEatController.Instance.miskTemplate);
        bowl.localPosition = new Vector3(-0.012f, 0.0631f, 0f);

        bowl.SetParent(transform);
        bowl.rotation = rotation;


        Transform soup = curBowl.transform.GetChild(0);

        soup.GetComponent<SpriteRenderer>().flipX = flip;

        soup.position = posSoup;
        if (!flip)
        {
            soup.localPosition = new Vector3(0.0274f, -0.0324f, 0);
        } else
        {
            soup.localPosition = new Vector3(-0.029f, -0.032f, 0);
        }
        

        soup.rotation = rotationSoup;
    }

    void Update()
    {
        if (!entries.Any())
            return;

        bool hasExpired = false;
        for (var i = 0; i < entries.Count; i++)
        {
            currentLookBowlEntry = entries[i];
            // Only entries still counting down are advanced. With BowlTimer 10, an entry crosses
            // zero after about ten seconds of frames and starts its animation exactly once.
            if (currentLookBowlEntry.timer > 0)
            {
                currentLookBowlEntry.timer -= Time.deltaTime;
                if (currentLookBowlEntry.timer <= 0)
                {
                    currentLookBowlEntry.animator.Play("Bowl");
                    // Advancing the animator by one frame applies the new state at once, before
                    // speed 1 lets it keep playing.
                    currentLookBowlEntry.animator.Update(Time.deltaTime);
                    currentLookBowlEntry.animator.speed = 1;

                    hasExpired = true;
                }
            }
        }

        // Removal waits until after the loop so the index-based walk over entries is not
        // disturbed.
        if (hasExpired)
            entries.RemoveAll(entry => entry.timer <= 0);
    }

    GameObject InstanceBowl()
    {
        return Instantiate(bowlPrefab);
    }
}

public class BowlEntry
{
    public float timer;
    public Animator animator;
}
