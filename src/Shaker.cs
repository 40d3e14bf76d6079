/*
 * Partially shuffles a list in place: each of the first count positions swaps with a random index
 * from itself to the end, which gives a uniform random prefix.
 */
using System.Collections.Generic;

using UnityEngine;

public static class Shaker
{
    public static void Shake<T>(IList<T> list, int count = int.MaxValue) where T : Object
    {
        for (int i = 0; i < list.Count && (i < count); i++)
        {
            int index = Random.Range(i, list.Count);
            var temp = list[index];

            list[index] = list[i];

            list[i] = temp;
        }
    }
}
