/*
 * Serializable quest definition holding a class name, parameters, award entries and an optional
 * timer.
 */
using UnityEngine;
using System;

[System.Serializable]
public class QuestDataEntry
{
    public string questClass;
    public int cellYAvailable;
    public string[] questParams;
    public QuestAwardEntry[] award;
    public float timerMinutes;
    [UniqueIdentifier]
    public string GuidString;
    public bool isMarkQuest;

    public QuestDataEntry()
    {
    }

    public bool HaveTimer()
    {
        // Zero or negative minutes both mean the quest has no timer.
        return timerMinutes > 0;
    }

    public void GetAward()
    {
        foreach (var a in award)
        {
        }
    }
}
