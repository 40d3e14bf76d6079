using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A comic made only of its frames (picture, caption key, voice), shown one at a time, each until a
/// tap; key is the preference that marks it seen. Started for a portal part (SetPortalPart), its end
/// lets the portal go on: the parts still in the bag are placed, or, with all placed, the portal is
/// lit.
/// </summary>
public class UniversalComics : AbstractComics
{
    [System.Serializable]
    public class Frame
    {
        public Image sprite;
        public string text;
        public AudioClip voiceSound;
    }

    public Frame[] frames;
    public string key;
    public bool SetPortalPart;

    public override void StartComics()
    {
        gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());
        InterfaceController.instance.OnChangeWindows();
    }

    IEnumerator ComicsEnumerator()
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
        ComicsImageEntry background = new ComicsImageEntry
        {
            image = GetComponent<Image>(),
            max = new Color(0f, 0f, 0f, 1f),
            min = new Color(0f, 0f, 0f, 0f),
            needChangeScale = false
        };
        skipButton.clip = skipButton["In"].clip;
        skipButton.Play();
        skipButton.Sample();
        yield return FadeEnumerator(new[] { background }, true);
        ComicsImageEntry entry = null;
        foreach (Frame frame in frames)
        {
            if (entry != null)
            {
                subText.gameObject.SetActive(false);
                yield return FadeEnumerator(new[] { entry }, false);
            }
            entry = new ComicsImageEntry { image = frame.sprite, max = Image1Max, min = Image1Min };
            yield return FadeEnumerator(new[] { entry }, true);
            subText.gameObject.SetActive(true);
            subText.text = LanguageManager.Instance.GetTextValue(frame.text);
            ComicsController.instance.comicsSource.clip = frame.voiceSound;
            ComicsController.instance.comicsSource.Play();
            while (!tapped)
            {
                yield return 0;
            }
        }
        subText.gameObject.SetActive(false);
        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();
        yield return FadeEnumerator(new[] { entry, background }, false);
        FinishComics();
    }

    public override void FinishComics()
    {
        Time.timeScale = 1f;
        SoundsController.instance.EnableComicsSnapshot(false);
        gameObject.SetActive(false);
        ComicsController.instance.DestroyCurrentComics();
        if (SetPortalPart)
        {
            if (PortalController.instance.IsHavePartsInBag())
            {
                PortalController.instance.SetPartsForce();
            }
            else
            {
                PortalController.instance.EnablePortalEffect();
            }
        }
    }

    public override bool IsEnable()
    {
        return PlayerPrefs.HasKey(key);
    }
}
