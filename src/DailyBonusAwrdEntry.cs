/*
 * Describes one day's daily bonus award: wear buff, beacon option, fallback item and count.
 */
using System;
using UnityEngine;


[Serializable]
public class DailyBonusAwrdEntry
{
    public BuffType wearBuff;
    public bool wear;
    public bool beacon;
    public AbstractItem item;
    public int count;
}
