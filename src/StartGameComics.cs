/*
 * Plays the opening comic as one coroutine. It first fades in a black backdrop, or, while the
 * loading screen is up, shows the backdrop opaque, waits for loading to end and plays the skip
 * button's In clip. It then shows six panels in turn; each is faded in, given a localized caption
 * and a sound, and held until tapped is true. Panels 2 to 4 stack and fade out as a group, and
 * panels 5 and 6 fade out together with the backdrop. FinishComics sets "comics_1" in PlayerPrefs
 * and either chains into comic 1 or restores time scale and audio.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class StartGameComics : AbstractComics
{
    private Color minAlpha = new Color(1, 1, 1, 0);
    private Color maxAlpha = new Color(1, 1, 1, 1);
    
    public Text subText;

    public override void StartComics()
    {
        gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());
        // The tutorial is marked finished as soon as the comic starts, not when it ends.
        IngameTutorial.FinishTutorial(IngameTutorialTypes.FIRST_COMICS);
    }

    private IEnumerator ComicsEnumerator()
    {
        ComicsImageEntry[] entries;
        if (LoadingScreen.IS_LOADING_NOW)
        {
            // While loading, the backdrop goes fully black at once instead of fading, so the comic
            // stays covered.
            GetComponent<Image>().color = new Color(0, 0, 0, 1);
            while (LoadingScreen.IS_LOADING_NOW)
                yield return null;

            skipButton.clip = skipButton["In"].clip;
            skipButton.Play();
            // Sample applies the clip's current pose in the same frame, instead of waiting for the
            // next animation update.
            skipButton.Sample();
        }
        else
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
            var list = new List<ComicsImageEntry>();
            list.Add(new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0, 0, 0, 1),
                min = new Color(0, 0, 0, 0),
                needChangeScale = false
            });
            // The backdrop entry turns needChangeScale off, so only its colour changes.
            yield return FadeEnumerator(list.ToArray(), true);
        }

        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[0],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);
        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.1");
        PlaySound(0);
        // These waits pass at once while tapped stays true, so the pacing of the panels rests on
        // tapped going false between panels.
        while (!tapped)
            yield return 0;

        subText.gameObject.SetActive(false);
        // The first panel fades out on its own; panels 2 to 4 then fade in on top of each other
        // without fading out.
        yield return FadeEnumerator(entries, false);

        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[1],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.2");
        PlaySound(1);
        subText.gameObject.SetActive(true);
        while (!tapped)
            yield return 0;

        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[2],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.3");
        PlaySound(2);
        while (!tapped)
            yield return 0;

        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[3],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.4");
        PlaySound(3);
        while (!tapped)
            yield return 0;

        
        // Panels 2 to 4 are still showing at this point, so they fade out together.
        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[1],
                max = maxAlpha,
                min = minAlpha,
                
            },
            new ComicsImageEntry
            {
                image = images[2],
                max = maxAlpha,
                min = minAlpha,
                
            },
            new ComicsImageEntry
            {
                image = images[3],
                max = maxAlpha,
                min = minAlpha,
                
            },
        };
        
        subText.gameObject.SetActive(false);
        yield return FadeEnumerator(entries, false);

        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[4],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);

        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.5");
        PlaySound(4);
        subText.gameObject.SetActive(true);

        while (!tapped)
            yield return 0;
        
        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[5],
                max = maxAlpha,
                min = minAlpha,
                
            }
        };

        yield return FadeEnumerator(entries, true);

        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.6");

        PlaySound(5);
        subText.gameObject.SetActive(true);

        while (!tapped)
            yield return 0;

        // The skip button's Out clip plays before the last fade, so it leaves while the final
        // panels are still fading.
        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();

        // This final group fades panels 5 and 6 and the black backdrop out together.
        entries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[4],
                max = maxAlpha,
                min = minAlpha,
                
            },
            new ComicsImageEntry
            {
                image = images[5],
                max = maxAlpha,
                min = minAlpha,
                
            },
            new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0, 0, 0, 1),
                min = new Color(0, 0, 0, 0),
                offset = 0.3f,
                needChangeScale = false
            }
        };

        yield return FadeEnumerator(entries, false);

        FinishComics();
        yield break;
    }

    public override void FinishComics()
    {
        // When collections are complete and "comics_2" is not set, comic 1 starts straight away.
        // Time scale and the comics audio snapshot are left as they are, so the next comic runs
        // under the same settings.
        if (CollectionController.Instance.HaveCollectionsCompleted() && !PlayerPrefs.HasKey("comics_2"))
        {
            gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            PlayerPrefs.SetInt("comics_1", 1);
            PlayerPrefs.Save();
            ComicsController.instance.ShowComics(1);
            return;
        }
        // Only the non-chained path restores normal time scale and turns the comics snapshot off.
        Time.timeScale = 1;
        SoundsController.instance.EnableComicsSnapshot(false);
        gameObject.SetActive(false);
        ComicsController.instance.DestroyCurrentComics();
        PlayerPrefs.SetInt("comics_1", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This comic reports itself as enabled in every case.
    /// </summary>
    public override bool IsEnable()
    {
        return true;
    }
}

/// <summary>
/// Holds the settings for one image in a FadeEnumerator call: the image, its min and max colours,
/// an offset and a scale flag. needChangeScale defaults to true, and only the backdrop entries turn
/// it off.
/// </summary>
public class ComicsImageEntry
{
    public Image image;
    public Color min;
    public Color max;
    public float offset;
    public bool needChangeScale = true;
}
