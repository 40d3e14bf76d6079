using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A round HUD bar (food, energy, health, fear, bag). Value is the fraction the caller set, which may
/// go above 1 when the caller adds over the limit; the fill shows it up to full, moving there at
/// speed per second unless set instantly.
/// </summary>
public class CircleBarBehaviour : MonoBehaviour
{
    public Image fill;
    public GameObject glow;
    public float speed = 1f;

    public float Value { get; private set; }

    public void SetValue(float value, bool instant = false, bool showEffect = false)
    {
        Value = value;
        if (instant)
        {
            fill.fillAmount = Mathf.Min(1f, value);
        }
        if (showEffect)
        {
            StartCoroutine(ScaleOverTime());
        }
    }

    void Update()
    {
        float target = Mathf.Min(1f, Value);
        float step = speed * Time.deltaTime;
        fill.fillAmount = target > fill.fillAmount ? Mathf.Min(target, fill.fillAmount + step) : Mathf.Max(target, fill.fillAmount - step);
    }

    public void Glow(bool value)
    {
        glow.SetActive(value);
    }

    /// <summary>
    /// One pulse of the bar: it grows by a fifth and back in half a second.
    /// </summary>
    public IEnumerator ScaleOverTime()
    {
        for (float t = 0; t < 0.5f; t += Time.deltaTime)
        {
            transform.localScale = Vector3.one * (1f + 0.2f * Mathf.Sin(t / 0.5f * Mathf.PI));
            yield return null;
        }
        transform.localScale = Vector3.one;
    }
}
