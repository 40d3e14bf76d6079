/*
 * Shows the frame tutorial window, loads and unloads its per-frame sprites from Resources, and
 * keeps first-run and sticker flags. The full tutorial first closes an open pause panel and marks
 * the in-game MOVE tutorial finished. It then shows fourteen frames in a fixed order.
 */
using UnityEngine;

public class FrameTutorialController : Singleton<FrameTutorialController>
{
    /// <summary>
    /// Sprite path prefix that the frame enum's name is appended to, e.g. DIG gives
    /// FrameTutorial/FrameSprites/DIG.
    /// </summary>
    private const string LOAD_PATH = "FrameTutorial/FrameSprites/";
    public FrameTutorialWindow window;

    private bool canShowSticker;

    private DBParametrData dbParam = new DBParametrData();

    private bool save;

    public void ShowFullTutorial()
    {
        if (PausePanel.Instance.pauseGO.activeSelf)
        {
            PausePanel.Instance.Close(true);
        }

        IngameTutorial.FinishTutorial(IngameTutorialTypes.MOVE);

        window.Show(new[]
                    {
                        FrameTutorialTypes.MOVE,
                        FrameTutorialTypes.DIG,
                        FrameTutorialTypes.PARAMS,
                        FrameTutorialTypes.PARAM_FOOD,
                        FrameTutorialTypes.PARAM_BAG,
                        FrameTutorialTypes.PARAM_ENERGY,
                        FrameTutorialTypes.PARAM_FEAR,
                        FrameTutorialTypes.PARAM_HEALTH,
                        FrameTutorialTypes.ITEMS,
                        FrameTutorialTypes.USEABLE_ITEMS,
                        FrameTutorialTypes.COLLECTIONS,
                        FrameTutorialTypes.CHEST,
                        FrameTutorialTypes.ENEMIES,
                        FrameTutorialTypes.PORTAL
                    }, false);
    }

    protected override void Awake()
    {
        base.Awake();

        // Assigns Instance after the base Awake has run, so this object is the instance
        // afterwards.
        Instance = this;
    }

    public void Save()
    {
    }

    public Sprite LoadTutorialFromResources(FrameTutorialTypes frame)
    {
        // Returns null when no sprite exists at the built path.
        return Resources.Load<Sprite>(LOAD_PATH + frame);
    }

    public void UnloadData(Sprite currentFrameData)
    {
        Resources.UnloadAsset(currentFrameData);
    }

    private bool CanShowFirstGameTutorial()
    {
        // True until the GameRun key has been written to PlayerPrefs.
        return !PlayerPrefs.HasKey("GameRun");
    }

    private bool CanShowSticker()
    {
        return canShowSticker || !dbParam.BoolValue;
    }

    public void OnHideFirstGameTutorial()
    {
        dbParam.IntValue = 1;
        dbParam.BoolValue = true;
    }
}
