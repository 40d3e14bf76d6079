/*
 * One item picture on a collection shelf. Init shows the sprite at native size, centred and
 * dimmed. SetActive then tints it white when collected, or black at 0.6 alpha when not. If the
 * item's GUID is in CollectionController.newItems, it starts at scale zero. Once Update finds it
 * on screen, its GUID moves to oldItems, collectionChanged is set, and the picture bounces in.
 * OnDisable stops the bounce and restores scale one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CollectionShelfItem : MonoBehaviour {
    public Image image;
    public AspectRatioFitter ratioFitter;
    public AchivementItemBehaviour item;
    public bool checkVisible;

    public void SetActive(bool value) {
        if (value) {
            image.color = Color.white;
        }
        else {
            Color col = Color.black;
            col.a = 0.6f;
            image.color = col;
        }
    }


    public void Init(AchivementItemBehaviour item) {
        this.item = item;
        image.sprite = item.GetIcon();

        // The fitter is disabled right after its ratio is set, so SetNativeSize decides the final
        // size.
        ratioFitter.aspectRatio = image.sprite.bounds.size.x / image.sprite.bounds.size.y;
        ratioFitter.enabled = false;

        image.SetNativeSize();
        image.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        image.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        image.transform.localPosition = Vector3.zero;
        Color col = Color.black;
        col.a = 0.24f;
        image.color = col;
        // Called directly so the new-item check also runs when Init happens on an object that is
        // already enabled.
        OnEnable();
    }

    void OnEnable() {
        // Nothing to check before Init has assigned an item.
        if (item == null) {
            return;
        }
        string guid = item.ItemGUIDString;
        if (Singleton<CollectionController>.Instance.newItems.Contains(guid)) {
            checkVisible = true;
            image.transform.localScale = Vector3.zero; 
        }
        else {
            checkVisible = false;
        }
    }

    void Update() {
        // Re-checks newItems each frame, so the bounce starts once and only while the GUID is
        // still listed as new.
        if (checkVisible && IsVisible() && Singleton<CollectionController>.Instance.newItems.Contains(item.ItemGUIDString)) {
            StartBounce();
        }
    }

    void StartBounce() {
        Singleton<CollectionController>.Instance.newItems.Remove(item.ItemGUIDString);
        Singleton<CollectionController>.Instance.oldItems.Add(item.ItemGUIDString);
        Singleton<CollectionController>.Instance.collectionChanged = true;
        StartCoroutine(Bounce());
        checkVisible = false;
    }

    void OnDisable() {
        StopAllCoroutines();
        image.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Each phase advances t by deltaTime times 2, so it lasts about half a second: first zero to
    /// 1.2, then 1.2 back to 1. Vector3.Lerp clamps t, so the endless second loop holds scale 1
    /// until OnDisable stops it.
    /// </summary>
    IEnumerator Bounce() {
        float scale = 0;
        while (scale < 1) {
            image.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 1.2f, scale);
            scale += Time.deltaTime * 2;
            yield return null;
        }
        scale = 0;
        while (true) {
            image.transform.localScale = Vector3.Lerp(Vector3.one * 1.2f, Vector3.one, scale);
            scale += Time.deltaTime * 2;
            yield return null;
        }
    }

    /// <summary>
    /// Only the vertical viewport coordinate is tested, strictly between 0 and 1; horizontal
    /// position is ignored.
    /// </summary>
    private bool IsVisible() {
        Vector2 pos = Camera.main.WorldToViewportPoint(transform.position);
        return (pos.y > 0 && pos.y < 1);

    }

}
