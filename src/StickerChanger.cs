/*
 * Switches a sticker between its uncompleted and completed looks. Enabling it resets it to
 * uncompleted and snaps the ChangeStatus animation to its first frame. Change shows the completed
 * image and button, and Close hides the parent object.
 */
using UnityEngine;

public class StickerChanger : MonoBehaviour
{
    public GameObject completeButton;
    public GameObject completedImage;
    public GameObject uncompleted;

    public Animator animator;
    
    public void Change()
    {
        completeButton.SetActive(true);
        completeButton.GetComponent<Animator>().Update(Time.deltaTime);
        uncompleted.SetActive(false);
        completedImage.SetActive(true);
    }

    public void Close()
    {
        transform.parent.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        uncompleted.SetActive(true);
        completedImage.SetActive(false);
        
        animator.Play("ChangeStatus");
        animator.Update(0);
    }
}
