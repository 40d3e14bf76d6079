/*
 * Opens and closes a group of KennelSticker animations as the player enters and leaves this 2D
 * trigger. Entry is acted on after a 0.15 second delay: it marks the trigger as entered and shows
 * the stickers unless the dog is asleep or dead, and TryOpenAfterWindow repeats that show later.
 * isShowed guards Show and HideSound so each acts only on a change of state, playing the open or
 * close sound and calling the tutorial's kennel hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipleTrigger : MonoBehaviour
{
    public List<KennelSticker> Animators;
    public bool isShowed = true;
    private bool playerInside;
    public bool triggered;

    private void Awake()
    {
        // Shifted +1 on x in Awake and back -1 in Start, so the object ends at its scene position.
        this.transform.position = new Vector3(this.transform.position.x + 1f, this.transform.position.y, this.transform.position.z);
        // isShowed starts true, so this silent HideSound runs once, hiding every sticker and
        // calling OffKennel without a sound.
        this.HideSound(false);
    }

    private void Start()
    {
        this.transform.position = new Vector3(this.transform.position.x - 1f, this.transform.position.y, this.transform.position.z);
    }

    public void TryOpenAfterWindow()
    {
        // Reopens only while the player is still inside and alive; sleep is not checked here.
        if (!triggered || !DeathContoller.Instance.IsAlive) return;

        Show();
    }

    private void DelayedOnTriggerEnter2D()
    {
        this.triggered = true;

        if (SleepController.Instance.IsSleeping) return;
        if(!DeathContoller.Instance.IsAlive) return;

        Show();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            isShowed = false;
            // On pause the stickers are stopped and disabled directly and isShowed is cleared,
            // without the tutorial hook or sound that HideSound would give.
            Animators.ForEach(sticker =>
            {
                sticker.StopAndDisable();
            });
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if(CheckPlayer(other))
        {
            // Invoke by name runs the entry handling 0.15 seconds later; an exit during that time
            // does not cancel the pending call.
            Invoke("DelayedOnTriggerEnter2D", 0.15f);
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if(CheckPlayer(other))
        {
            this.triggered = false;
            this.HideSound(true);
        }
    }

    private bool CheckPlayer(Collider2D other)
    {
        // Also records in playerInside whether the last checked collider was the player.
        playerInside = other != null && other.GetComponent<PlayerController>() != null;
        return playerInside;
    }

    public void Show()
    {
        if (this.isShowed) return;
        if (IngameTutorial.instance != null)
        {
            IngameTutorial.instance.OnKennel();
        }
        SoundsController.instance.PlaySound(AudioTypes.KENNEl_STICKERS_OPEN);
        this.isShowed = true;
        this.Animators.ForEach(sticker => 
        {
            sticker.Show();
        });
    }

    public void Hide()
    {
        // Does nothing while ItemPanelController.blockAnything is set; otherwise closes the
        // stickers with sound.
        if (ItemPanelController.blockAnything) return;
        this.HideSound(true);
    }

    public void HideSound(bool soundPlay = true)
    {
        if (!this.isShowed) return;
        if (IngameTutorial.instance != null)
        {
            IngameTutorial.instance.OffKennel();
        }
        if (soundPlay)
        {
            SoundsController.instance.PlaySound(AudioTypes.KENNEL_STICKERS_CLOSE);
        }
        this.isShowed = false;
        this.Animators.ForEach(sticker =>
        {
            sticker.Hide();
        });
    }
}
