/*
 * Daily quest panel whose only action is to close. Hide triggers the animator's "Hide" state and
 * deactivates the object 0.6 seconds later.
 */
using System;
using UnityEngine;

public class ShowDailyQuestController : MonoBehaviour 
{
    public static ShowDailyQuestController Instance;

    public GameObject TargetPanel;
    public QuestTargetController[] TargetsControllers;
    public UnityEngine.UI.Text TimeLeftText;

    private Animator animator;

    public ShowDailyQuestController()
    {
        Instance = this;
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();

        // An Animator on the same GameObject is required; without one, Awake throws.
        if (animator == null)
            throw new NullReferenceException("Animator");
    }

    public void OKButton()
    {
        Hide();
    }
    public void Show()
    {
    }

    public void Hide()
    {
        // Stops any coroutine on this behaviour before the hide animation starts.
        StopAllCoroutines();

        animator.SetTrigger("Hide");

        // Invoke looks the method up by its name, so renaming Disable would stop the panel from
        // ever deactivating.
        Invoke("Disable", 0.6f);
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }
}
