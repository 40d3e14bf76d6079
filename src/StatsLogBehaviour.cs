/*
 * Each frame, writes the bar value scaled by the upgrade's max, cut to five characters, with the
 * max value on the line below.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsLogBehaviour : MonoBehaviour
{
    public Text text;
    public CircleBarBehaviour bar;
    public UpgradeWindowPanel upgrade;

    private void Update()
    {
        string s = (bar.Value*upgrade.GetMaxValue()).ToString();
        if (s.Length > 5)
            s = s.Substring(0, 5);
        text.text = s + "\n" + upgrade.GetMaxValue();
    }
}
