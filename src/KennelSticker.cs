/*
 * Plays one legacy Animation clip backwards to show the sticker and forwards to hide it,
 * optionally after a delay. The hiding flag records the direction, so the start and end trigger
 * methods move the canvas between the UI sorting layer and the Player layer to match. The end of a
 * hide deactivates the object. StopAndDisable skips the animation and sets the kennel and dog
 * renderers' sorting directly.
 */
using UnityEngine;
using SmartLocalization;

public class KennelSticker : MonoBehaviour
{
    public float delay;
    public string animationName;
    public Animation animation;
    public bool hideOnStart;
    bool hiding = false;

    public bool KennelUp;
    public bool KennelUpEnd = true;

    public MeshRenderer KennelRenderer;

    public MeshRenderer DogRenderer;
    public MeshRenderer DogEatRenderer;


    public int kennelSortionOrder = 10;

    void Start ()
    {
        if (hideOnStart)
        {
            Hide();
        }
    }
	
	/// <summary>
	/// A delay of exactly 0 shows within this call. Any other value schedules ContinueShow through
	/// Invoke, and a later Hide does not cancel it.
	/// </summary>
	public void Show ()
    {
        if (delay == 0)
        {
            ContinueShow();
        }
        else
        {
            Invoke("ContinueShow", delay);
        }
    }

    void ContinueShow()
    {
        gameObject.SetActive(true);
        hiding = false;
        // Speed -1 with time set to the clip length plays the clip from its end back to its start.
        animation[animationName].speed = -1;
        animation[animationName].time = animation[animationName].length;
        animation.Play(animationName);
        // Called right away, so with hiding false the canvas moves to UI order 36 as the reverse
        // play begins.
        OnEndTrigger();
    }

    public void Hide()
    {
        if (delay == 0)
        {
            ContinueHide();
        }
        else
        {
            Invoke("ContinueHide", delay);
        }
    }

    void ContinueHide()
    {
        hiding = true;
        gameObject.SetActive(true);
        animation[animationName].speed = 1;
        animation[animationName].time = 0;
        animation.Play(animationName);
    }

    /// <summary>
    /// A hide starts on the UI layer and a show starts on the Player layer. Both need KennelUp and
    /// a canvas.
    /// </summary>
    public void OnStartTrigger()
    {
        if (hiding)
        {
            if (KennelUp && canvas)
            {
                canvas.sortingOrder = 36;
                canvas.sortingLayerName = "UI";
            }
        }
        else
        {
            if (KennelUp && canvas)
            {
                canvas.sortingOrder = -2;
                canvas.sortingLayerName = "Player";
            }
        }
    }

    public void StartHouseAnimation()
    {
    }

    public void OnEndTrigger()
    {
        if (!hiding)
        {
            if (KennelUp && canvas)
            {
                canvas.sortingOrder = 36;
                canvas.sortingLayerName = "UI";
            }
        }
        else
        {
            if (KennelUpEnd && canvas)
            {
                canvas.sortingOrder = -2;
                canvas.sortingLayerName = "Player";
            }

            gameObject.SetActive(false);
        }
    }

    public Canvas canvas;
    public int setCanvasvalue;
    public bool setValue;

    /// <summary>
    /// Setting setValue applies setCanvasvalue to the canvas order once, then clears the flag.
    /// </summary>
    void Update()
    {
        if (setValue)
        {
            setValue = false;
            canvas.sortingOrder = setCanvasvalue;
        }
    }

    public void StopAndDisable()
    {
        hiding = true;
        animation.Stop();
        if (KennelUpEnd)
        {
            KennelRenderer.sortingLayerName = "Buildings";
            KennelRenderer.sortingOrder = 285;


            
            
            DogRenderer.sortingLayerName = "Player";
            DogRenderer.sortingOrder = 10;


            DogEatRenderer.sortingLayerName = "Player";
            DogEatRenderer.sortingOrder = 10;
            
            
        }

        gameObject.SetActive(false);
    }
}
