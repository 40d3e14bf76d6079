/*
 * Activates one of the levels objects by how deep this object sits at Start: index 3 below the
 * LEVEL3 depth, then 2 and 1, and 0 otherwise. Each threshold sits one unit above the negated
 * height, so y = -LEVEL1_HEIGHT + 0.5 already counts as level 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class DigAnimationController : MonoBehaviour
{
    public List<GameObject > levels;

    private void Start ()
    {
        if(transform.position.y < -Singleton<MapController>.Instance.LEVEL3_HEIGHT + 1)
            ActiveAnimation(3);
        else if (transform.position.y < -Singleton<MapController>.Instance.LEVEL2_HEIGHT + 1)
            ActiveAnimation(2);
        else if (transform.position.y < -Singleton<MapController>.Instance.LEVEL1_HEIGHT + 1)
            ActiveAnimation(1);
        else
            ActiveAnimation(0);
    }

    private void ActiveAnimation(int index)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            levels[i].SetActive(i == index);
        }
    }
}
