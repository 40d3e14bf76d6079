/*
 * Fades stone fragments: three seconds after enabling, the alpha of each listed sprite falls from
 * 1 to 0 over about one second of frame time. Pausing the app destroys the object.
 */
using System.Collections;
using UnityEngine;

public class DropStonePartsBehaviour : MonoBehaviour
{
    public SpriteRenderer[] partSr;

    void OnEnable()
    {
        StartCoroutine(Fade());
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }

    IEnumerator Fade()
    {
		yield return new WaitForSeconds(3);
        var time = 0f;
        var color = Color.white;

        while(time <= 1f)
        {
            yield return new WaitForFixedUpdate();
			color.a = Mathf.Lerp(1f, 0f, time);
            foreach (var sr in partSr)
                sr.color = color;
            time += Time.deltaTime;
        }
    }
}
