/*
 * Every half second, sets chestIsNear to whether any chest in the controller's list lies within 4
 * units of this object, measured in x and y only.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ChestsSearcher : MonoBehaviour
{
    public ChestController chestController;
    private Transform cachedTranform;
    public bool chestIsNear = false;

    private void Awake()
    {
        cachedTranform = transform;
        StartCoroutine(SearchEnumerator());
    }

    private IEnumerator SearchEnumerator()
    {
        while (true)
        {
            Vector2 pos = transform.position;
            chestIsNear = chestController.chests.Any(behaviour => Vector2.Distance(behaviour.transform.position, pos) < 4);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
