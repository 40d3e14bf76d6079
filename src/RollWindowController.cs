using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The roll window: the prizes in its slots (content), the slot that the next roll wins (winSlot)
/// and the balls left.
/// </summary>
public class RollWindowController : Singleton<RollWindowController>
{
    public Image[] slotIcons;
    public Text[] slotCounts;
    public Text ballsCount;
    public Button rollButton;

    public SlotContentEntry[] content;
    public int winSlot;

    public RollWindowController()
    {
        Instance = this;
    }

    void OnEnable()
    {
        GenerateContent();
        UpdateWinSlot();
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        ballsCount.text = RollController.instance.GetBallsCount().ToString();
        rollButton.interactable = RollController.instance.GetBallsCount() > 0;
    }

    public void GenerateContent()
    {
        content = RollController.instance.GenerateSlotsContent();
        for (int i = 0; i < content.Length; i++)
        {
            slotIcons[i].sprite = content[i].item != null ? content[i].item.GetIcon() : null;
            slotCounts[i].text = content[i].count.ToString();
        }
    }

    /// <summary>
    /// The roll button: the award screen shows the prize of the slot that this roll wins; it is granted
    /// (and a ball spent) as the screen closes.
    /// </summary>
    public void Roll()
    {
        SlotContentEntry win = content[winSlot];
        InterfaceController.instance.awardScreen.Show(win.item.GetIcon(), win.count);
    }

    /// <summary>
    /// The video button: a video watched to the end gives a free ball, at most once in 4 hours.
    /// </summary>
    public void ShowVideo()
    {
        if (!RollController.instance.CanShowVideo())
            return;

        InGameAdController.ShowAd(finished =>
        {
            if (!finished)
                return;
            RollController.instance.OnShowVideoFinish();
            RollController.instance.OnGetBall();
            InterfaceController.instance.awardScreen.ShowAsGetBall();
            UpdateInfo();
        });
    }

    public void UpdateWinSlot()
    {
        winSlot = RollController.instance.GetWinSlot();
        for (int i = 0; i < content.Length; i++)
        {
            content[i].itWillBeWin = i == winSlot;
        }
    }
}
