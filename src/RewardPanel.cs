/*
 * Displays a reward amount by writing the integer's decimal text into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    public Image image;
    public Text label;

    public void Init(int count)
    {
        label.text = count.ToString();
    }

}
