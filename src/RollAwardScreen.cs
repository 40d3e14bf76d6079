/*
 * Popup for a roulette result, shown either as a ball or as an item icon with a count. Show and
 * ShowAsGetBall set the content, play "Show" at double speed and start a background fade-in. They
 * also start a four-second timer that calls CloseWindow. The closing flag blocks Close and
 * CloseWindow until ChangeClosing clears it. CloseWindow grants an item result through
 * RollController, then hides at once or plays "Show" backwards with a fade-out. On disable after
 * an item result, the roll window is told to regenerate its slots.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RollAwardScreen : MonoBehaviour
{
	public Image bg;
	public Image icon;
    public Animation animator;
    public Text countText;
    public Sprite ballSprite;

    bool isBall;

    bool _closing = false;
    /// <summary>
    /// Set on each enable and cleared by the first effective CloseWindow, so an item result is
    /// granted at most once per showing.
    /// </summary>
    private bool waitClose;

    void OnEnable()
    {
        waitClose = true;
        transform.SetAsLastSibling();
    }

    public void ShowAsGetBall()
    {
        isBall = true;
        SoundsController.instance.PlaySoundUI(AudioTypes.ROULETTE_AWARD);
        gameObject.SetActive(true);
        icon.sprite = ballSprite;
        countText.gameObject.SetActive(false);
        icon.GetComponent<AspectRatioFitter>().aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
        // Closing starts as true, so Close and CloseWindow are ignored until ChangeClosing runs.
        closing = true;
        animator["Show"].speed = 2f;
        animator.Play("Show");
        animator["Show"].speed = 2f;
        // Setting time to 0 restarts the clip even if it was already playing.
        animator["Show"].time = 0;

        StartCoroutine(CloseEnumerator());

        StartCoroutine(ColorEnumerator(true));

    }

    public void Show(Sprite _icon, int count)
    {
        isBall = false;
        SoundsController.instance.PlaySoundUI(AudioTypes.ROULETTE_AWARD);
        gameObject.SetActive(true);
        icon.sprite = _icon;
        icon.GetComponent<AspectRatioFitter>().aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
        countText.text = count.ToString();
        countText.gameObject.SetActive(true);
        closing = true;
        animator["Show"].speed = 2f;
        animator.Play("Show");
        animator["Show"].speed = 2f;
        animator["Show"].time = 0;

        StartCoroutine(CloseEnumerator());

        StartCoroutine(ColorEnumerator(true));
    }

    IEnumerator ColorEnumerator(bool up)
    {
        while (true)
        {
            var color = bg.color;

            if (up)
            {
                if (bg.color.a > 0.7f)
                    break;

                // Alpha changes by one unit per second; fading up from 0 stops after about 0.7
                // seconds, once alpha first exceeds 0.7.
                color.a += Time.deltaTime;
            }
            else
            {
                if (bg.color.a <= 0)
                    break;

                color.a -= Time.deltaTime;
            }

            bg.color = color;
            yield return null;
        }

        yield break;
    }

    IEnumerator CloseEnumerator()
    {
        yield return new WaitForSeconds(4);

        // If closing has not been cleared by then, this call does nothing and the popup stays
        // open.
        CloseWindow(false);
    }

    public void ChangeClosing()
    {
        closing = false;
    }

    bool closing
    {
        get
        {
            return _closing;
        }
        set
        {
            _closing = value;
        }
    }

    public void Close()
    {
        if (closing)
            return;

        gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        if (isBall)
            return;

        if (Singleton<RollWindowController>.Instance == false ||
            Singleton<RollWindowController>.Instance.isActiveAndEnabled == false)
            return;

        Singleton<RollWindowController>.Instance.GenerateContent();
        Singleton<RollWindowController>.Instance.UpdateWinSlot();
    }


    public void CloseWindow(bool force)
    {
        if (closing)
            return;

        if (waitClose == false)
            return;

        // Only item results are granted, using the roll window's current content at its winSlot
        // index; balls are not passed to OnRoll.
        if(isBall == false && Singleton<RollWindowController>.Instance != null && Singleton<RollWindowController>.Instance.gameObject.activeInHierarchy)
            RollController.instance.OnRoll(Singleton<RollWindowController>.Instance.content[Singleton<RollWindowController>.Instance.winSlot]);

        waitClose = false;
        closing = true;

        // Stops the four-second timer and any running fade before the closing fade starts.
        StopAllCoroutines();

        if (force)
        {
            gameObject.SetActive(false);
            return;
        }
        

        StartCoroutine(ColorEnumerator(false));
        // Negative speed starting at the clip's end plays "Show" backwards at double speed, so the
        // popup animates out.
        animator["Show"].speed = -2f;
        animator["Show"].time = animator["Show"].length;
        animator.Play("Show");
    }
}
