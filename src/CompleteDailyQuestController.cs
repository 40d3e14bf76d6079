/*
 * Window for a finished daily quest that does nothing on Show. Closing it with the OK button fires
 * the Animator "Hide" trigger, then deactivates the GameObject 0.6 seconds later, and OnDisable
 * then runs OnHide.
 */
using UnityEngine;

public class CompleteDailyQuestController : AbstractWindow<CompleteDailyQuestController>
{
    public static CompleteDailyQuestController Instance; 
    public GameObject TargetPanel;
    private Animator animator;
    public QuestTargetController[] TargetsControllers;

    /// <summary>
    /// Instance is assigned in the constructor, so it refers to the most recently constructed
    /// component.
    /// </summary>
    public CompleteDailyQuestController()
    {
        Instance = this;
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
       
        // Awake throws at once when no Animator is attached, since Hide depends on it.
        if (animator == null)
        {
            throw new global::System.NullReferenceException("Animator");
        }
    }

    public void OKButton()
    {
        Hide();
    }

    public override void Show()
    {
       
    }

    public override void Hide()
    {
        base.Hide();
        animator.SetTrigger("Hide");
        Invoke("Disable", 0.6f);
    }

    protected override void ContinueShow()
    {
        
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        OnHide();
    }
}
