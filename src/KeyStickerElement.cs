/*
 * Represents one key icon inside the keys sticker. Init copies the key's sprite and GUID string,
 * and the Play and PlayChangeWidth methods run its icon and width animations, optionally delayed
 * through Invoke. DestroyMe removes the object and tells the inventory's key sticker, which closes
 * when no elements remain.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class KeyStickerElement : MonoBehaviour
{
    public string key;
    public LayoutElement LayoutElement;
    public Animator animator;
    public Image keyImage;

    public Animator LayoutAnimator;

    string currentAnm = string.Empty;

    public void Init(KeyBehaviour keyBehaviour)
    {
        keyImage.sprite = keyBehaviour.stickerSprite;
        key = keyBehaviour.ItemGUIDString;
    }

    /// <summary>
    /// The clip name is kept in a field because Invoke passes no arguments. A second Play before
    /// the first fires changes the clip that both scheduled calls play.
    /// </summary>
    public void Play(bool reverse, float delay)
    {
        currentAnm = reverse ? "KeyStickerAnimRevers" : "KeyStickerAnim";
        Invoke("PlayAnim", delay);
    }

    void PlayAnim()
    {
        animator.enabled = true;
        animator.Play(currentAnm);
        animator.Update(0);
    }

    public void PlayChangeWidth(bool reverse)
    {
        LayoutAnimator.enabled = true;
        if (reverse)
        {
            LayoutAnimator.Play("KeyStickerLayoutAnimRevers");
        }
        else
        {
            LayoutAnimator.Play("KeyStickerLayoutAnim");
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
        Singleton<InventoryItemsController>.Instance.keySticker.OnDestroyElement();
    }

    bool revers = true;
    public void PlayChangeWidth(bool reverse, float delay)
    {
        revers = reverse;
        Invoke("PlayChangeWidth", delay);
    }
    void PlayChangeWidth()
    {
        LayoutAnimator.enabled = true;
        if (revers)
        {
            LayoutAnimator.Play("KeyStickerLayoutAnimRevers");
        }
        else
        {
            LayoutAnimator.Play("KeyStickerLayoutAnim");
        }
    }

    public void DisableAnimator()
    {
        LayoutAnimator.enabled = false;
    }
}
