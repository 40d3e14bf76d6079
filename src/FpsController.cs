/*
 * Measures frames per second over each frequency interval in a coroutine and writes the result
 * into the attached Text. The Text's initial content is used as the format pattern.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Text))]
public class FpsController : MonoBehaviour
{
    public float frequency = 0.5f;
    public float FramesPerSec { get; protected set; }
    Text label;
    string pattern;

    void Awake()
    {
        label = GetComponent<Text>();
        pattern = label.text;
    }

    void Start()
    {
        StartCoroutine(FPS());
    }

    IEnumerator FPS()
    {
        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // The rate uses real elapsed time, so 30 frames over 0.5 s gives 60.
            FramesPerSec = frameCount / timeSpan;

            label.text = string.Format(pattern, FramesPerSec);
        }
    }
}
