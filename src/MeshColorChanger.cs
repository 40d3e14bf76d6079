/*
 * Fades a text mesh's colour over a set time; enabling the component resets it to the start
 * colour.
 */
using UnityEngine;
using System.Collections;

public class MeshColorChanger : MonoBehaviour
{
    public TextMesh mesh;
    public Color startColor;
    public Color endColor;
    public float time;
    public void StartToEndColor()
    {
        StartCoroutine(MainCoroutin(startColor,endColor,time));
    }

    void OnEnable()
    {
        mesh.color = startColor;
    }
    private IEnumerator MainCoroutin(Color startColor, Color endColor, float time)
    {
        float t = 0f;
        while (t < 1)
        {
            // With time 2 at 60 fps, t grows by about 0.0083 per frame and reaches 1 after about
            // 120 frames.
            t += Time.deltaTime / time;
            mesh.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }
    }
}
