/*
 * Shows the ad timer's remaining time as text, refreshed every frame and once on enable. When less
 * than one second is left, it asks DonatPopup to refresh its ad slot.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DonatPopapTimer : MonoBehaviour
{
    public Text timer;

    void OnEnable()
    {
        Update();
    }
    void Update()
    {
        TimeSpan timespan = CrystalController.Instance.GetCurrentADTimerSeconds();
        float seconds = (int)timespan.TotalSeconds;
        if(seconds < 1)
        {
            DonatPopup.Instance.InitADSlot();
        }
        int minutes = ((int)seconds) / 60;
        if (minutes != 0)
        {
            seconds = seconds % 60;
        }
        int hours = minutes / 60;
        if (hours != 0)
        {
            minutes = minutes % 60;
        }
        string secs = seconds.ToString();
        string mins = minutes.ToString();
        if (secs.Length < 2)
        {
            secs = "0" + secs;
        }
        if (mins.Length < 2)
        {
            mins = "0" + minutes;
        }
        // Empty leading units are dropped: 3725 s reads "1:02:05", 45 s reads "45" and 5 s reads
        // "05".
        timer.text = (hours == 0 ? string.Empty : hours + ":") + (minutes == 0 ? string.Empty : mins + ":") + secs;
    }
}
