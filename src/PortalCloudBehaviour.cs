/*
 * Shows a cloud over the portal while a 2D collider is inside the trigger and reverses it when the
 * collider leaves. Which of the three animators plays depends on portal progress read from
 * PortalController.instance; Hide plays the reverse clip on whichever of the three is active.
 */
using UnityEngine;

public class PortalCloudBehaviour : MonoBehaviour {

	public Animator animFull;
	public Animator animQuestion;
	public Animator animNotFull;

	public void HideAndDisable()
	{
		Hide ();
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		Show();
	}

	public virtual  void OnTriggerExit2D(Collider2D other)
	{
		Hide();
	}

	public void Hide()
	{
		if (animFull.gameObject.activeInHierarchy) {
						animFull.Play ("CloudAnimReverse");
				}

		if (animNotFull.gameObject.activeInHierarchy) {
						animNotFull.Play ("CloudAnimReverse");
				}

		if (animQuestion.gameObject.activeInHierarchy) {
						animQuestion.Play ("CloudAnimReverse");
				}
	}

	public void Show()
	{

		Animator animator = null;
		// The question cloud shows until any part has been carried or placed; after that, the full
		// cloud shows when every part is placed, otherwise the not-full cloud.
		if (PortalController.instance.PartWasDigged ()) {
			if(PortalController.instance.AllPartsCollected())
			{
				animator = animFull;
			}
			else
			{
				animator = animNotFull;
			}
		}
		else
		{
			animator = animQuestion;
		}
		animator.gameObject.SetActive (true);
		animator.Play ("CloudAnim");
		animator.transform.parent.gameObject.SetActive (true);
	}

	public void OnSetParts()
	{
		if (!animFull.gameObject.activeInHierarchy) {
			Hide();
		}

		Show ();
	}
	
}
