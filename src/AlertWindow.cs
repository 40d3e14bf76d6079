/*
 * Message popup: ShowAndInitAsText fills both texts, activates the object and plays the In
 * animations. Hide only plays the Out animations, and Disable deactivates the object as a separate
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertWindow : MonoBehaviour {

	public Text messageText;
	public Text buttonText;

	public Animation animation;
	public Animation okButtonAnimation;

	public void ShowAndInitAsText(string text, string buttonText)
	{
		messageText.text = text;
		this.buttonText.text = buttonText;
		Show ();
	}

	public void Buy()
	{
		Hide ();
	}

	private void Show()
	{
		gameObject.SetActive (true);
		animation.Play ("In");
		okButtonAnimation.Play ("In");
	}

	public void Hide()
	{
		animation.Play ("Out");
		okButtonAnimation.Play ("Out");
	}

	public void Disable()
	{
		gameObject.SetActive (false);
	}
}
