/*
 * Puts the dog into blocked sleep once it has waited autoSleepTimeout seconds in the kennel, or
 * after SleepAfterEat, unless a meal is running when the wait ends. Leaving the kennel stops every
 * pending wait, and each start call launches its own wait, so several can run at once.
 */
using UnityEngine;
using System.Collections;

public class AutoSleepController : Singleton<AutoSleepController>
{

    public Collider2D kennelCollider;
    public DogAnimator dogAnimator;

    public float autoSleepTimeout = 30f;
    public float autoSleepValue = 0.01f;

    public AutoSleepController()
    {
        Instance = this;
    }

    private void Awake()
    {
      
    }

    IEnumerator Sleep()
    {
        yield return null;
    }

    IEnumerator AutoSleep()
    {
       
        yield return new WaitForSeconds(autoSleepTimeout);
        // Eating is checked only once, at the end of the wait.
        if (!AutoEatController.Instance.isEating)
        {
            SleepController.Instance.StartBlockedSleep();
            StartCoroutine("Sleep");
        }
        
    }

    public void SleepAfterEat()
    {
        StartCoroutine("AutoSleep");
    }
    
    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            StartCoroutine("AutoSleep");
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            StopAllCoroutines();
        }
    }

    public void StartCoroutineAutoSleep()
    {
        StartCoroutine("AutoSleep");
    }
}
