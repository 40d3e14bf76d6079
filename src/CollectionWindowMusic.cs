/*
 * Sets a music source's volume from the player's distance to this object, adding a boost that
 * builds while the window is open.
 */
using UnityEngine;

public class CollectionWindowMusic : MonoBehaviour
{

    private Transform cachedTransform;
    public Transform dogTransform;
    public float maxDistance;
    public AudioSource source;

    private bool opened = false;
    private float openedModificator = 0f;

    public float maxVal = 1f;

    private void Start()
    {
        source.Stop();
        source.PlayDelayed(1f);
    }


    void OnEnable()
    {
        cachedTransform = transform;
        if (dogTransform == null)
            dogTransform = Singleton<PlayerController>.Instance.transform;
    }

    public void SetWindowOpened(bool value)
    {
        opened = value;
    }

    void Update()
    {
        if (!source.isPlaying) return;
        float distance = Vector3.Distance(dogTransform.position, cachedTransform.position);
        // Below y 0 the distance is forced to 20, which mutes the music whenever maxDistance is
        // under 20.
        if (dogTransform.position.y < 0f)
            distance = 20f;
        if (distance > maxDistance)
        {
            source.volume = 0f;
            return;
        }
        if (opened)
        {
            if (openedModificator < 0.75f)
                openedModificator += Time.deltaTime;
        }
        else
        {
            if (openedModificator > 0f)
                openedModificator -= Time.deltaTime;
        }
        // For example, maxVal 1, distance 5, maxDistance 10 and a boost near 0.75 give 1 − 0.5 +
        // 0.75 = 1.25. The boost moves by deltaTime each frame.
        source.volume = maxVal - distance / maxDistance + openedModificator;

    }
}
