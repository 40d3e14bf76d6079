/*
 * Animates a displayed integer from one value to another over one second of unscaled time, so it
 * keeps running while the time scale is zero, passing each rounded step to the callbacks and
 * ending on the exact end value.
 */
using UnityEngine;
using System;
using System.Collections;

public static class CurrencyControllerEnumerator
{
    public const float TIME_TO_UPDATE = 1f;

    /// <summary>
    /// Плавно изменяет отображаемое значение валюты от start до end
    /// </summary>
    public static IEnumerator Coroutine(int start, int end, Action<string> WriteValue, Action<int> actionOnYield = null)
    {
        float startTime = Time.unscaledTime;
        // This is the change per second, because the run lasts TIME_TO_UPDATE seconds. For
        // example, start 100 and end 200 give 100, so the text shows 150 half a second in.
        float speed = (end - start) / TIME_TO_UPDATE;
        float endTime = startTime + TIME_TO_UPDATE;
        while (Time.unscaledTime < endTime)
        {
            float current = start + speed * (Time.unscaledTime - startTime);
            int currentValue = Mathf.RoundToInt(current);
            WriteValue(currentValue.ToString());
            if (actionOnYield != null)
                actionOnYield(currentValue);
            yield return null;
        }
        // The loop stops before reaching endTime, so this final write makes sure the last value
        // shown is exactly end.
        WriteValue(Mathf.RoundToInt(end).ToString());
        if (actionOnYield != null)
            actionOnYield(end);
    }
}
