/*
 * Runs an expandable sticker that lists collected keys as KeyStickerElement children. While
 * closed, it adds new keys at once with layout ignored. While open, it queues them and shows each
 * with a grow animation. Open and Close stagger the elements' animations by pixel distance and
 * start ContentWidthChanger, which animates the background width with a bounce of
 * openCloseRightOffset pixels and then calls FinishOpen or FinishClose according to the opened
 * flag. Opening one sticker toggles shut the one recorded in currentOpenAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;

public class KeysSticker : ToggleAnimation
{
    bool opened = false;

    public RectTransform ContentBgTransform;
    public ContentSizeFitter ContentBgFitter;
    public HorizontalLayoutGroup ContentBgLayout;

    public float elementWidth;
    public float leftoffset;

    public RectTransform keysContainer;

    public KeyStickerElement elementPrefab;
    public List<KeyStickerElement> elements = new List<KeyStickerElement>();
    Queue<KeyBehaviour> keysQueue = new Queue<KeyBehaviour>();


    public KeyBehaviour KeyBehaviour;

    public Animation animator;

    public bool testClose;

    public float timeForOneWithPixel;

    public float openCloseRightOffset;


    void Open()
    {
        opened = true;
        // Target width is leftoffset plus elementWidth per element; for example, 20 + 50 × 3 = 170
        // pixels.
        float needWidth = leftoffset + elementWidth * elements.Count;
        ContentBgFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        StartCoroutine(ContentWidthChanger(needWidth, true));

        int count = 0;

        // Each element waits for the growing width to reach it. With timeForOneWithPixel 0.01,
        // leftoffset 20 and elementWidth 50, three elements start at 0.2, 0.7 and 1.2 seconds.
        float StartWait = leftoffset* timeForOneWithPixel;

        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].Play(true, StartWait + timeForOneWithPixel * count * elementWidth);
            count++;
        }
        animator.Play("KeyStickerClickAnim");
        
        SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_OPEN);

        // Click sets visible only after Open returns, so visible is still false here on an open.
        // Another visible sticker is toggled shut, and this one becomes current.
        if (currentOpenAnimation != null && !visible && currentOpenAnimation.visible && currentOpenAnimation != this)
        {
            currentOpenAnimation.Toggle(false);
            currentOpenAnimation = null;
        }
        currentOpenAnimation = this;

    }

    public override void Toggle(bool clickFromFinger)
    {
        Click();
    }


    /// <summary>
    /// Hands the width back to layout: elements rejoin the layout, and the fitter sizes to the
    /// preferred width with leftoffset as left padding.
    /// </summary>
    void FinishOpen()
    {
        elements.ForEach(element => { element.LayoutElement.ignoreLayout = false; });

        ContentBgFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

        Vector2 newSize = ContentBgTransform.sizeDelta;
        ContentBgLayout.padding.left = (int)leftoffset;
        ContentBgTransform.sizeDelta = newSize;
    }

    public bool testDelete;

    /// <summary>
    /// A key whose GUID string is already listed is skipped. While closed, the element is added
    /// with ignoreLayout set, so it takes no width until FinishOpen. While open, the key is queued
    /// and shown now unless delay is true; in that case ShowAddKey or TryShowKey must run later.
    /// </summary>
    public void AddKey(KeyBehaviour keyBehaviour, bool delay = false)
    {
        if (elements.Any(element => { return element.key.Equals(keyBehaviour.ItemGUIDString); }))
        {
            return;
        }
        if (!opened)
        {
            KeyStickerElement keyElement = Instantiate(elementPrefab.gameObject).GetComponent<KeyStickerElement>();
            keyElement.GetComponent<RectTransform>().SetParent(keysContainer);
            keyElement.GetComponent<RectTransform>().localScale = Vector3.one;
            elements.Add(keyElement);
            keyElement.Init(keyBehaviour);
            keyElement.gameObject.SetActive(true);
            keyElement.LayoutElement.ignoreLayout = true;
        }
        else
        {
            keysQueue.Enqueue(keyBehaviour);

            if (!delay)
                ShowAddKey();
        }
    }

    public void TryShowKey()
    {
        try
        {
            ShowAddKey();
        }
        catch (System.Exception)
        {
        }
    }


    /// <summary>
    /// Shows one queued key per call. The element joins the layout at minWidth 0 while its width
    /// animation plays, and its child stays at scale zero until the icon animation starts 0.3
    /// seconds later.
    /// </summary>
    public void ShowAddKey()
    {
        if (keysQueue.Count == 0)
        {
            return;
        }

        KeyStickerElement keyElement = Instantiate(elementPrefab.gameObject).GetComponent<KeyStickerElement>();
        keyElement.GetComponent<RectTransform>().SetParent(keysContainer);
        keyElement.GetComponent<RectTransform>().localScale = Vector3.one;
        elements.Add(keyElement);
        KeyBehaviour keyBehaviour = keysQueue.Dequeue();
        keyElement.Init(keyBehaviour);
        keyElement.gameObject.SetActive(true);
        keyElement.LayoutElement.ignoreLayout = false;
        keyElement.LayoutElement.minWidth = 0;
        keyElement.animator.enabled = false;

        keyElement.PlayChangeWidth(false);
        keyElement.transform.GetChild(0).localScale = Vector3.zero;

        keyElement.Play(true, 0.3f);
    }

    /// <summary>
    /// While closed, the element is destroyed at once, and the panel closes if it was the last one.
    /// While open, the icon plays in reverse and then the width shrinks after 0.3 seconds;
    /// OnDestroyElement closes the panel once none remain.
    /// </summary>
    public void RemoveKey(KeyBehaviour keyBehaviour)
    {
        KeyStickerElement keyElement = elements.FirstOrDefault(element => { return element.key.Equals(keyBehaviour.ItemGUIDString); });
        if (keyElement == null)
        {
            return;
        }
        elements.Remove(keyElement);
        if (!opened)
        {
            if (!elements.Any())
            {
                Destroy(keyElement.gameObject);
                ClosePanel();
            }
            else
                Destroy(keyElement.gameObject);
        }
        else
        {
            keyElement.Play(false, 0);
            keyElement.PlayChangeWidth(true, 0.3f);
        }
    }

    public void OnDestroyElement()
    {
        if (elements.Count == 0)
        {
            ClosePanel();
        }
    }

    void ClosePanel()
    {
        animator.Play("Close");
        opened = false;
        Vector2 newSize = ContentBgTransform.sizeDelta;
        // Snaps the width instead of animating it.
        newSize.x = 61.81f;
        ContentBgTransform.sizeDelta = newSize;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // Clearing the clip and then playing and sampling Open applies its pose at once on enable.
        animator.clip = null;
        animator.clip = animator["Open"].clip;
        animator.Play();
        animator.Sample();
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Click()
    {
        VegetableAutoSleepController.instance.RegisterAction(false);
        if (opened)
        {
            Close();
        }
        else
        {
            Open();
        }
        // visible follows opened only after the toggle, which is the order Open's check relies on.
        visible = opened;
    }

    void Close()
    {
        opened = false;
        Vector2 newSize = ContentBgTransform.sizeDelta;
        ContentBgFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        ContentBgLayout.padding.left = 0;
        ContentBgTransform.sizeDelta = newSize;

        // Close staggers in reverse: the last element starts at 0 and each earlier one waits one
        // element width of time more. For example, three elements get 0, 0.5 and 1.0 seconds with
        // elementWidth 50 at 0.01.
        int count = 0;
        for (int i = elements.Count - 1; i >= 0; i--)
        {
            elements[i].Play(false, timeForOneWithPixel * count*elementWidth);
            count++;
        }
        elements.ForEach(element => { element.LayoutElement.ignoreLayout = true; });

        StartCoroutine(ContentWidthChanger(61.81f, false));

        SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_CLOSE);
    }

    void FinishClose()
    {
        animator.Play("KeyStickerClickAnim");
    }

    IEnumerator ContentWidthChanger(float width, bool isOpen)
    {
        float t = 0;
        float startWidth = ContentBgTransform.sizeDelta.x;
        Vector2 currentSize = ContentBgTransform.sizeDelta;

        // Time for one bounce half; for example, a 10-pixel offset at 0.01 gives 0.1 seconds.
        float offsetTime = openCloseRightOffset * timeForOneWithPixel;

        // Closing bounces outward and back before shrinking, while opening grows first and bounces
        // afterwards.
        if (!isOpen)
        {
            while (t < 1)
            {
                t += Time.deltaTime / offsetTime;
                currentSize.x = Mathf.Lerp(startWidth, startWidth + openCloseRightOffset, t);
                ContentBgTransform.sizeDelta = currentSize;
                yield return null;
            }

            t = 0;

            while (t < 1)
            {
                t += Time.deltaTime / offsetTime;
                currentSize.x = Mathf.Lerp(startWidth + openCloseRightOffset, startWidth, t);
                ContentBgTransform.sizeDelta = currentSize;
                yield return null;
            }
        }

        t = 0;
        // Duration scales with distance: going from 60 to 170 pixels at 0.01 takes 1.1 seconds. If
        // the width is unchanged, time is 0, the step is infinite, and the loop ends after one
        // frame.
        float time = Mathf.Abs(width - startWidth) * timeForOneWithPixel;

        while (t < 1)
        {
            t += Time.deltaTime / time;
            currentSize.x = Mathf.Lerp(startWidth, width, t);
            ContentBgTransform.sizeDelta = currentSize;

            yield return null;
        }

        if (isOpen)
        {
            // Open's bounce starts from the width just reached, not from the original start.
            startWidth = currentSize.x;
            t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / offsetTime;
                currentSize.x = Mathf.Lerp(startWidth, startWidth + openCloseRightOffset, t);
                ContentBgTransform.sizeDelta = currentSize;
                yield return null;
            }

            t = 0;

            while (t < 1)
            {
                t += Time.deltaTime / offsetTime;
                currentSize.x = Mathf.Lerp(startWidth + openCloseRightOffset, startWidth, t);
                ContentBgTransform.sizeDelta = currentSize;
                yield return null;
            }
        }

        // Reads opened at the end, so a Click during the animation decides which finisher runs.
        if (opened)
        {
            FinishOpen();
        }
        else
        {
            FinishClose();
        }
    }

    /// <summary>
    /// Disabling stops the width coroutines, so neither finisher runs, and resets the padding to 0
    /// and the width to 98 pixels.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
        RectOffset padding = ContentBgLayout.padding;
        Vector2 newSize = ContentBgTransform.sizeDelta;
        padding.left = 0;
        newSize.x = 98;
        ContentBgLayout.padding = padding;
        ContentBgTransform.sizeDelta = newSize;
    }

    void Update()
    {
        if (testClose)
        {
            testClose = false;
            animator.Play("Close");
        }
        // A key assigned to KeyBehaviour is handed to the inventory's AddKeyInBag once and then
        // cleared.
        if (KeyBehaviour != null)
        {
            Singleton<InventoryItemsController>.Instance.AddKeyInBag(KeyBehaviour);
            KeyBehaviour = null;
        }
    }
    /// <summary>
    /// Closes only when open, unlike Click, which toggles.
    /// </summary>
    public void ForceClose()
    {
        if (opened)
        {
            Close();
        }
    }
}
