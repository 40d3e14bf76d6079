/*
 * Moves this object each LateUpdate toward ObjectToFollow, taking x from the target plus XOffset
 * and blending a vertical offset by where the target's y sits between BottomLerpBorder and
 * TopLerpBorder. It watches movementBehaviour.OnTopSurface and records the on-top offset whenever
 * that changes. ForceSet skips the easing and snaps straight to the target with that offset.
 */
using UnityEngine;

/// <summary>
/// Follows (translates only) to object
/// </summary> 
public class FollowBehaviour : MonoBehaviour {
    public float offsetYOnTop = 1f, delayOffsetAnimation = 1f; //you dont use delayOffsetAnimation because it isnt working
    public float YOffsetTop = 1f;
    
    public float dampTime = 0.15f;
    
    public GameObject ObjectToFollow;
    public DogBehaviour movementBehaviour;
    public SleepController sleepController;
    public float TopLerpBorder;
    public float BottomLerpBorder;

    bool prevOnTopValue; //bool for checking on top status changes
    float newOffset;
    float oldOffset;
    public float YUnderGroundOffset;
    public float XOffset;

    public Vector3 velocity;

    void Awake() {
        newOffset = 0f; //default offset value
        oldOffset = 0f;

        if (movementBehaviour == null)
        {
            throw new System.Exception("Movement Behaviour");
        }
        prevOnTopValue = movementBehaviour.OnTopSurface(); //getting on top value

        if (movementBehaviour != null && prevOnTopValue)
        {
            //assing new and old offset (dunno why)
            newOffset = offsetYOnTop;
            oldOffset = newOffset;
        }
    }

    void LateUpdate()
    {
        if(movementBehaviour != null && prevOnTopValue != movementBehaviour.OnTopSurface())
        {
            prevOnTopValue = movementBehaviour.OnTopSurface();
            oldOffset = newOffset;
            newOffset = prevOnTopValue ? offsetYOnTop : 0;
        }

        // Mathf.Lerp clamps t to 0..1, so once Time.time passes 1 second (400 while
        // sleepController reports sleeping) x lands exactly on the target x.
        float t = sleepController != null && sleepController.IsSleeping ? Time.time / 400 : Time.time;

        var x = Mathf.Lerp(transform.position.x, ObjectToFollow.transform.position.x + XOffset, t);
        var y = ObjectToFollow.transform.position.y;

        // Writes back into the public field, so a top border below the bottom one is raised to it
        // for good.
        if(TopLerpBorder < BottomLerpBorder)
            TopLerpBorder = BottomLerpBorder;

        if(y < BottomLerpBorder)
            y += YUnderGroundOffset;
        else if(y >= TopLerpBorder)
            y += YOffsetTop;
        else if(Mathf.Abs(TopLerpBorder - BottomLerpBorder) != 0)
            y += Mathf.Lerp(YUnderGroundOffset, YOffsetTop, 1 - (Mathf.Abs(TopLerpBorder - y)) / Mathf.Abs(TopLerpBorder - BottomLerpBorder));
        else
            y += YUnderGroundOffset;

        Vector3 point = new Vector3(x, y, transform.position.z);

        // The factor falls from 0.95 at target y 0.7 or below to 0.7 at 1.7 or above; target y 1.2
        // gives 0.825.
        Vector3 destination =  Vector3.Lerp(this.transform.position, point, Mathf.Lerp(0.95f, 0.7f, ObjectToFollow.transform.position.y - 0.7f));

        // Replaces the blended x, so only y is eased by the factor above.
        destination.x = point.x;
        transform.position = destination;
    }

    public void ForceSet()
    {
        if(movementBehaviour != null && prevOnTopValue != movementBehaviour.OnTopSurface())
        {
            prevOnTopValue = movementBehaviour.OnTopSurface();
            oldOffset = newOffset;
            newOffset = prevOnTopValue ? offsetYOnTop : 0;
        }

        transform.position = new Vector3(ObjectToFollow.transform.position.x, ObjectToFollow.transform.position.y + newOffset, transform.position.z);
    }
}
