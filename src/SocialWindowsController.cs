/*
 * Schedules social prompts from a character queue persisted under "SocialQueue". '2' shows the
 * rate window and '3' shows the Facebook window. Start loads and trims the queue and counts game
 * runs. It then starts a countdown coroutine that reveals a sticker whose click runs the chosen
 * window action. The cancel, success and share handlers then reorder or shorten the queue and save
 * it back.
 */
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;


public class SocialWindowsController : MonoBehaviour {

    public bool _IS_SOCIAL_OPENED;

    public bool IS_SOCIAL_OPENED
    {
        get { return _IS_SOCIAL_OPENED; }
        set { _IS_SOCIAL_OPENED = value; }
    }
    
    public UniversalSocialWindow window;
    public static SocialWindowsController instance;
    public GameObject sticker;
    public Action onStickerClickAction;

    string queue;
    bool loaded;
    bool goodToday;
    bool tenMinutesTimer;
    public static bool IS_FB_OPENED = false;
    bool PushTenMinutesTimerEnabled;
    float PushTenMinutesTimerCount;
    public Text timer;

    public void CheckShareFBAward()
    {
        // The award is given when no '3' share entry remains. For example, an empty queue or "2"
        // grants the item and one FBSHARE progress.
        if (string.IsNullOrEmpty(queue) || !queue.Contains("3"))
        {
            Singleton<WearController>.Instance.GetShareAwardItem();
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.FBSHARE, 1);
        }
    }

	void Start() {
        loaded = true;
        timer.gameObject.SetActive(false);
        instance = this;
        int numGameRun = (PlayerPrefs.HasKey("GameRun")) ? PlayerPrefs.GetInt("GameRun") : -1;
        queue = (PlayerPrefs.HasKey("SocialQueue")) ? PlayerPrefs.GetString("SocialQueue") : ("123");
        if (queue.Contains("1")) queue = queue.Replace("1", string.Empty);
        
        PlayerPrefs.SetInt("GameRun", ++numGameRun);
        queue = ("3");
        if(queue.Length == 0) return;
        // If the share wear item is already sold, the '3' entry is dropped and the shortened queue
        // is saved.
        if (queue.Contains("3") && Singleton<WearController>.Instance.IsShareWearSolded())
        {
            queue = queue.Replace("3", string.Empty);
            PlayerPrefs.SetString("SocialQueue",queue);
            PlayerPrefs.Save();
        }
        if (queue.Length == 0)return;
        if(numGameRun==0)return;
        switch (queue[0]) {
            case '1':
                break;
            case '2':
                    // 0.1 minutes gives a countdown of about six one-second ticks before the
                    // sticker appears.
                    StartCoroutine(PushTenMinutesTimer(0.1f, () => {
                        window.ShowAsRateWindow(); }));
                break;
            case '3':
                StartCoroutine(PushTenMinutesTimer(0.1f, () => {
                    window.ShowAsFBWindow(); }));
                break;
            case ' ':
                // Remove with only a start index drops every character from that index, so this
                // empties the queue.
                queue = queue.Remove(0);
                break;
        }
        CheckShareFBAward();
    }
	
	public void WindowCancel() {
        if (goodToday) return;
        // Rotates the front entry to the back, so "23" becomes "232" and then "32". The queue must
        // be non-empty, or indexing throws.
        queue += queue [0];
        queue = queue.Remove (0,1);
        PlayerPrefs.SetString ("SocialQueue", queue);
        PlayerPrefs.Save();
        sticker.SetActive (false);
    }

    void OnApplicationPause(bool b)
    {
        if (b)
        {
            if (tenMinutesTimer)
            {
                // Stores the remaining seconds converted to minutes.
                PlayerPrefs.SetFloat("tenMinutes", PushTenMinutesTimerCount / 60);
                PlayerPrefs.Save();
            }
        }else {
            if (IS_SOCIAL_OPENED)
                StartCoroutine(DisableSocialBlock());
        }
    }

    IEnumerator DisableSocialBlock()
    {
        // Waiting two end-of-frame points keeps the flag set for the first frames after resuming.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        IS_SOCIAL_OPENED = false;
    }

    public void WindowSuccess() {
        // Setting goodToday makes later WindowCancel calls return without touching the queue.
        goodToday = true;
        queue = queue.Remove (0,1);
        PlayerPrefs.SetString ("SocialQueue", queue);
        PlayerPrefs.Save();
        sticker.SetActive (false);
    }

    public void OnStickerClick() {
        if (ItemPanelController.blockAnything) return;
        if (onStickerClickAction != null)
            onStickerClickAction.Invoke();
        
    }

    void SetTimer(float sec) {
        // Truncates, then splits into minutes and seconds. For example, 3725 becomes min 62 and
        // sec 5, then hour 1 and min 2, shown as "02:05". Hours are not shown.
        sec = (int)sec;
        int min = (int)sec / 60;
        if(min != 0)
            sec -= (60 * min);
        int hour = min / 60;
        if(hour != 0 )
            min = min - (60 * hour);

        string sSec = sec.ToString(),
        sMin = min.ToString();

        if(sSec.Length < 2)
            sSec = "0" + sSec;
        if(sMin.Length < 2)
            sMin = "0" + min;

        // The label is hidden once the seconds reach zero.
        timer.gameObject.SetActive(sec > 0);
        timer.text = (sMin + ":" + sSec);
    }

    IEnumerator PushTenMinutesTimer(float minutes, Action action) {
        PushTenMinutesTimerEnabled = true;
        PushTenMinutesTimerCount = 60 * minutes;
        while (true)
        {
            // The count is decremented before display and waiting, so a six-second start shows 5,
            // 4 and so on down to 0.
            PushTenMinutesTimerCount--;
            SetTimer(PushTenMinutesTimerCount);
            yield return new WaitForSeconds(1f);
            if (PushTenMinutesTimerCount <= 0)
            {
                onStickerClickAction = action;
                sticker.SetActive(true);
                sticker.GetComponent<Animation>().Play("ShowButton");
                if (!PlayerPrefs.HasKey("tenMinutes"))
                {
                    PlayerPrefs.SetInt("tenMinutes", 1);
                    PlayerPrefs.Save();
                }
                break;
            }
        }
        // After the break the count moves from 0 back to 1.
        PushTenMinutesTimerCount++;
        PushTenMinutesTimerEnabled = false;
    }

    public void OnShare() {
        if (!string.IsNullOrEmpty(queue))
        {
            // The sticker is hidden only when the share entry was at the front. Every '3' is
            // removed either way.
            if (queue[0] == '3')
                sticker.gameObject.SetActive(false);
            queue = queue.Replace("3", string.Empty);
            PlayerPrefs.SetString("SocialQueue", queue);
            PlayerPrefs.Save();
        }
    }

    public void OnNewVersionStart()
    {
        if (queue == null)
        {
            queue = "2";
            // When Start has not run yet, a leading space is prepended to the queue.
            if (!loaded) queue = " " + queue;
        }
        else if(!queue.Contains("2"))
        {
            queue = "2" + queue;
            if (!loaded) queue = " " + queue;
        }
        else
        {
            return;
        }
        PlayerPrefs.SetString("SocialQueue", queue);
        PlayerPrefs.Save();
    }
}
