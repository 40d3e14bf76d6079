/*
 * Places children evenly on a circle each frame. With 4 children the angle is 90, so child 0 sits
 * at (-radius, 0) and child 1 at (0, radius).
 */
using UnityEngine;

public class CircleLayoutGroup : MonoBehaviour
{
    public float radius = 0.0f;

    private void OnEnable()
    {
        Update();
    }

    public void Update()
    {
        int items = transform.childCount;
        float angle = 360f / items;

        for (int i = 0; i < items; i++)
            transform.GetChild(i).localPosition = new Vector3(radius * Mathf.Sin(angle * (i - 1) * Mathf.Deg2Rad),
                radius * Mathf.Cos(angle * (i - 1) * Mathf.Deg2Rad));
    }
}
