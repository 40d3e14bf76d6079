/*
 * Base for the bag and chest slots. It holds the slot number, the count label, the blocking
 * overlay objects and the Animator state names for showing, hiding and item-added animations.
 * Filling and clearing the slot are left to subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SlotContainer : MonoBehaviour {
    public int slotNumber;


    public GameObject[] blockGO;
    public Animator animator;
    public Text lbl_count;
    public string animNameIn = "In";
    public string animNameOut = "Out";
    public string animNameAddItem = "AddItem";
    public abstract void SetItem(ItemData item, bool playAnim = true);
    public abstract void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true);


    public abstract void Clear();


    public void PlayAddAnimation() {
        // Playing from normalized time 0 restarts the add animation even while it is already
        // playing.
        animator.Play(animNameAddItem, 0, 0); 
    }


    public void Show() {
        animator.Play(animNameIn);
        // The immediate Update applies the first frame of the "In" animation at once.
        animator.Update(Time.deltaTime);
    }

    public void Hide() {
        animator.Play(animNameOut);
    }

    public void SetBlocked(bool isBlocked) {
        // Every blocking overlay object is shown or hidden together.
        foreach (GameObject go in blockGO) {
            go.SetActive(isBlocked);
        }
    }
}
