/*
 * Watches a panel animator and, once a Hide state it was told to watch has ended, reports to
 * InterfaceController.OnAnimationFinish. StartListen checks for Hide only after 0.1 seconds, so
 * the state has time to begin. StopListen cancels both that pending check and an active watch.
 */
using UnityEngine;

public class InterfacePanel : MonoBehaviour {

    public Animator animator;
    bool ChangeWaitEndAnimation = true;
    public void SetWaitEndAnimation()
    {
        if (animator != null)
        {
            ChangeWaitEndAnimation = animator.GetCurrentAnimatorStateInfo(0).IsName("Hide");
        }
        else
        {
            ChangeWaitEndAnimation = !ChangeWaitEndAnimation;
        }
    }

    public bool listenEndHide;

    string hidestring = "Hide";
	/// <summary>
	/// Polled each frame. The first frame the animator is outside Hide clears the flag, so the
	/// report fires once per listen.
	/// </summary>
	void Update () {
        if (listenEndHide)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
            {
                listenEndHide = false;
                OnEndAnimationFixed();
            }
        }
	
	}
    void StartListenDelayed()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
        {
            listenEndHide = true;
        }
    }
    public void StopListen()
    {
        listenEndHide = false;
        CancelInvoke("StartListenDelayed");
    }

    public void StartListen()
    {
        Invoke("StartListenDelayed", 0.1f);
    }


    public void OnEndAnimation()
    {
        
    }
    public void OnEndAnimationFixed()
    {
        if (InterfaceController.instance != null)
        {
            InterfaceController.instance.OnAnimationFinish();
        }
    }
}
