/*
 * Runs two sticker tutorials. The first sticker to start while FIRST_STICKER is active claims a
 * static slot and shows the shared tutorial arrow. Opening that sticker finishes the tutorial, and
 * opening or disabling it hides the arrow. Every open also shows this sticker's own world and UI
 * arrows tinted with arrowColors, and OnClose hides them.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickerTutorial : MonoBehaviour
{
    /// <summary>
    /// Only the sticker stored here may finish the first tutorial or hide the shared arrow.
    /// </summary>
    private static StickerTutorial currentFirstTutorialSticker;
    public BeaconFlagBehaviour uiArrow;
    public GameObject arrow;
    public Color arrowColors;

    private Image arrowRenderer;
    private Image uiArrowRenderer;

    void Start()
    {
        StartFirstStickerTutorial();

        // StartWorldStickerTutorial tints these cached images, so OnOpen needs Start to have run
        // first.
        arrowRenderer = arrow.transform.GetChild(0).GetComponent<Image>();
        uiArrowRenderer = uiArrow.transform.GetChild(0).GetComponent<Image>();
    }

    void OnDisable()
    {
        if(currentFirstTutorialSticker == this)
            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
    }

    private void StartFirstStickerTutorial()
    {
        if (IngameTutorial.GetKey(IngameTutorialTypes.FIRST_STICKER) != IngameTutorialState.ACTIVE)
            return;

        if (currentFirstTutorialSticker != null) //tutorial already show for other sticker
            return;

        // Forces the canvas layout up to date before the arrow is shown.
        Canvas.ForceUpdateCanvases();

        InterfaceController.instance.ShowTutorialArrow(this);

        currentFirstTutorialSticker = this;
    }

    public void OnClose()
    {
        // The arrows are hidden only when the world arrow is currently shown.
        if (arrow != null && arrow.activeInHierarchy)
        {
            arrow.SetActive(false);
            uiArrow.gameObject.SetActive(false);
        }
    }

    public void OnOpen()
    {
        //first tutorial for sticker
        if (currentFirstTutorialSticker == this)
        {
            IngameTutorial.SetKey(IngameTutorialTypes.FIRST_STICKER, IngameTutorialState.FINISHED);

            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
        }

        StartWorldStickerTutorial();
    }

    private void StartWorldStickerTutorial()
    {
        arrowRenderer.color = arrowColors;
        uiArrowRenderer.color = arrowColors;

        arrow.SetActive(true);
        uiArrow.gameObject.SetActive(true);
    }
}
