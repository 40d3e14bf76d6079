/*
 * Subscribes to the dog's state changes in Start and unsubscribes in OnDestroy. When the dog
 * starts running, it force-closes the sticker, or the toggle animation if no sticker is set.
 */
using UnityEngine;

public class StickerRunCloser : MonoBehaviour
{
	public KeysSticker sticker;
	public ToggleAnimation animation;

	void Start () 
	{
		DogBehaviour.instance.OnStateChange += InstanceOnOnStateChange;
	}

	void OnDestroy()
	{
		DogBehaviour.instance.OnStateChange -= InstanceOnOnStateChange;
	}

	void InstanceOnOnStateChange(MovementState movementState)
	{
		if(movementState == MovementState.Run)
		{
			if(sticker != null)
				sticker.ForceClose();
			else
				animation.ForceClose();
		}
	}
}
