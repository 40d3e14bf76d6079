/*
 * Plays a three-panel comic. StartComics activates the object, switches the comics sound snapshot,
 * starts ComicsEnumerator and notifies the interface. The coroutine records in PlayerPrefs that
 * the comic was seen and fades a black backdrop in. It then shows images 0 to 2, each with a
 * localized subtitle and sound, and waits on the tapped flag between them. Last, it fades the
 * final image and the backdrop out together and calls FinishComics, which either chains to another
 * comic or restores time scale and audio.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CollectionComics : AbstractComics
{

    public override bool IsEnable()
    {
        // Availability depends only on the "comics_2" key that the coroutine writes on first play,
        // so the comic counts as enabled once it has been started.
        return PlayerPrefs.HasKey("comics_2");
    }

    public override void StartComics()
    {
        // Activation must come before StartCoroutine, because Unity cannot start a coroutine on an
        // inactive object.
        gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());
        InterfaceController.instance.OnChangeWindows();
    }

    IEnumerator ComicsEnumerator()
    {
        // Writing the key at the start rather than the end marks the comic as seen even if it is
        // interrupted.
        if (!PlayerPrefs.HasKey("comics_2"))
        {
            PlayerPrefs.SetInt("comics_2", 1);
            PlayerPrefs.Save();
        }
        var entries1 = new System.Collections.Generic.List<ComicsImageEntry>()
        {
            new ComicsImageEntry()
            {
                image =  GetComponent<Image>(),
                max = new Color(0f,0f,0f,1f),
                min = new Color(0f,0f,0f,0f),
                needChangeScale = false
            }
        };
        // Starting the backdrop fully transparent matches the entry's min colour, so the fade runs
        // from alpha 0 to 1.
        GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        skipButton.clip = skipButton["In"].clip;
        skipButton.Play();
        // Sample applies the clip's first frame at once, so the skip button doesn't show its
        // previous pose for a frame.
        skipButton.Sample();
        yield return FadeEnumerator(entries1.ToArray(), true);
        entries1 = null;
        SoundsController.instance.EnableComicsSnapshot(true);
        var entries = new[]
        {
            new ComicsImageEntry()
            {
                image =  images[0],
                max = Image1Max,
                min = Image1Min,
            }
        };
        yield return FadeEnumerator(entries, true);
        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.1");
        PlaySound(0);
        while (tapped == false)
        {
            yield return 0;
        }
        subText.gameObject.SetActive(false);
        yield return FadeEnumerator(entries, false);
        entries = new[]
        {
            new ComicsImageEntry()
            {
                image =  images[1],
                max = Image1Max,
                min = Image1Min,
            }
        };
        yield return FadeEnumerator(entries, true);
        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.2");
        PlaySound(1);
        while (tapped == false)
        {
            yield return 0;
        }
        yield return FadeEnumerator(entries, false);
        entries = new[]
        {
            new ComicsImageEntry()
            {
                image =  images[2],
                max = Image1Max,
                min = Image1Min,
            }
        };
        yield return FadeEnumerator(entries, true);
        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.3");
        PlaySound(2);
        while (tapped == false)
        {
            yield return 0;
        }
        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();
        // Fading both entries in one call lowers the last panel and the black backdrop together.
        entries = new[]
        {
            new ComicsImageEntry()
            {
                image =  images[2],
                max = Image1Max,
                min = Image1Min,
            },
             new ComicsImageEntry()
            {
                image =  GetComponent<Image>(),
                max = new Color(0f,0f,0f,1f),
                min = new Color(0f,0f,0f,0f),
                needChangeScale = false
            }
        };
        yield return FadeEnumerator(entries, false);
        FinishComics();
    }

    public override void FinishComics()
    {
        // When every shelf is Completed or Awarded and "comics_4" is unset, ShowComics(3) loads
        // folder 4 next. Time scale and the sound snapshot are left for that comic to handle.
        if (Singleton<CollectionController>.Instance.HaveAllCollectionsCompleted() && !PlayerPrefs.HasKey("comics_4"))
        {
            gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            ComicsController.instance.ShowComics(3);
        }
        else
        {
            Time.timeScale = 1f;
            ComicsController.instance.DestroyCurrentComics();
            SoundsController.instance.EnableComicsSnapshot(false);
        }
    }
}
