/*
 * Plays a cloud animation when any 2D collider enters its trigger and plays it in reverse when one
 * exits. Show does nothing while the bag controller reports items.
 */
using UnityEngine;

public class ItemSellCloudBehaviour : MonoBehaviour {

    public Animator anim;
	
    public void HideAndDisable()
    {
        Hide();
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        Show();
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        Hide();
    }

    public void Hide()
    {
        anim.Play("CloudAnimReverse");
    }

    public void Show()
    {
        if (Singleton<BagController>.Instance.HaveItems())
        {
            return;
        }
        anim.gameObject.SetActive(true);
        anim.Play("CloudAnim");
    }
}
