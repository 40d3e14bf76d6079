/*
 * Copies color onto the TextMesh each frame in which it differs from the value last applied.
 */
using UnityEngine;

public class TextColorInputer : MonoBehaviour {
    public TextMesh text;
    public Color color;
    private Color oldColor;
	
    void Update()
    {
        if(oldColor != color)
        {
            oldColor = color;
            text.color = color;
        }
    }
}
