/*
 * Turns the dog's per-frame movement into achievement progress. Each frame, it measures the
 * distance between the last and current positions. That distance accumulates separately while
 * running and while falling, and one progress point is reported each time a unit threshold is
 * crossed.
 */
using UnityEngine;

public class QuestDogAnalizer : MonoBehaviour
{
    public static QuestDogAnalizer instance;

    public DogBehaviour dogBehaviour;

    public Transform dogTransform;

    public SleepController sleepController;

    public DeathContoller DeathContoller;

    private Vector3 oldPos;
    private float runStatistic;
    private float fallStatistic;
    private float nextSendEventFall;

    void Start()
    {
        oldPos = dogTransform.position;
    }

    void Update()
    {
        if (!DeathContoller.IsAlive)
        {
            // While dead, the stored position still follows the dog, so movement during that time
            // is not counted after revival.
            oldPos = dogTransform.position;
            return;
        }

        if (dogBehaviour.state == MovementState.Run)
        {
            runStatistic += Vector3.Distance(oldPos, dogTransform.position);
        }

        if (dogBehaviour.state == MovementState.Fall)
        {
            fallStatistic += Vector3.Distance(oldPos, dogTransform.position);
        }
        else
        {
            fallStatistic = 0f;
            // Leaving the fall state resets the count, so each new fall needs more than one unit
            // before it first reports; before any non-falling frame the threshold is still zero.
            nextSendEventFall = 1f;
        }

        if (fallStatistic > nextSendEventFall)
        {
            // Each unit passed is one of progress, so one fall of 2.5 units reports 1 and then 1.
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DOG_FALL, 1);
            nextSendEventFall++;
        }

        // At most one DOG_RUN point is sent per frame and the rest is kept; a frame covering 3.4
        // units sends 1 and carries 2.4 forward.
        if (runStatistic > 1f)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DOG_RUN, 1);
            runStatistic--;
        }

        oldPos = dogTransform.position;
    }
}
