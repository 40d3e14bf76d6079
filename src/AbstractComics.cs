using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of the story comics that ComicsController loads: the panels' images and voice clips, the
/// caption, the skip button's animation, the player's tap that moves a comic on, and the fade of
/// panels in and out.
/// </summary>
public abstract class AbstractComics : MonoBehaviour, IPointerClickHandler
{
    const float FADE_TIME = 0.5f;

    public Image[] images;
    public AudioClip[] clips;
    public Animation skipButton;
    public Text subText;
    public Color Image1Min = new Color(1f, 1f, 1f, 0f);
    public Color Image1Max = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Set by a tap, cleared when the next fade ends, so a tap during a fade is not counted.
    /// </summary>
    protected bool tapped;

    public void OnPointerClick(PointerEventData eventData)
    {
        tapped = true;
    }

    public abstract void StartComics();

    public abstract void FinishComics();

    public abstract bool IsEnable();

    protected void PlaySound(int i)
    {
        ComicsController.instance.comicsSource.clip = clips[i];
        ComicsController.instance.comicsSource.Play();
    }

    /// <summary>
    /// Fades each entry from min to max colour (or back) in half a second of real time, after its
    /// offset; an entry that changes scale grows from 1.1 to 1 as it comes in.
    /// </summary>
    protected IEnumerator FadeEnumerator(ComicsImageEntry[] entries, bool fadeIn)
    {
        float end = 0;
        foreach (ComicsImageEntry entry in entries)
        {
            entry.image.gameObject.SetActive(true);
            end = Mathf.Max(end, entry.offset + FADE_TIME);
        }
        for (float time = 0; ; time += Time.unscaledDeltaTime)
        {
            foreach (ComicsImageEntry entry in entries)
            {
                float t = Mathf.Clamp01((time - entry.offset) / FADE_TIME);
                if (!fadeIn)
                {
                    t = 1f - t;
                }
                entry.image.color = Color.Lerp(entry.min, entry.max, t);
                if (entry.needChangeScale)
                {
                    entry.image.transform.localScale = Vector3.one * Mathf.Lerp(1.1f, 1f, t);
                }
            }
            if (time >= end)
            {
                break;
            }
            yield return null;
        }
        tapped = false;
    }
}
