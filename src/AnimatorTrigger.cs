/*
 * Exposes Action, which tells the linked KeyStickerElement to destroy itself.
 */
using UnityEngine;

public class AnimatorTrigger : MonoBehaviour {

    public KeyStickerElement element;

    public void Action() {
        element.DestroyMe();
    }
}
