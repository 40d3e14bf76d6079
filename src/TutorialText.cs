/*
 * Plays the tutorial text's scale-in animation on each enable and the reverse animation on
 * request; OnEndReverseScale schedules IngameTutorial's FinishTutorialDelayed to run half a second
 * later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialText : MonoBehaviour
{
    public Animator animator;
    public Text text;

    void OnEnable()
    {
        StartScale();
    }

    public void StartScale()
    {
        animator.Play("TutorialTextScale");
    }

    public void StartReverseScale()
    {
        animator.Play("TutorialReverseScale");
    }

    public void OnEndReverseScale()
    {
        IngameTutorial.instance.Invoke("FinishTutorialDelayed", 0.5f);
    }

}
