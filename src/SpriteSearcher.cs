/*
 * Returns the first sprite whose name equals the given one, searching the lists in argument order,
 * or null if none matches.
 */
using System.Collections.Generic;

using UnityEngine;

public static class SpriteSearcher
{
    public static Sprite SearchIn(string name, params IList<Sprite>[] arrays)
    {
        foreach (var iList in arrays)
        {
            for (int i = 0; i < iList.Count; i++)
            {
                if(iList[i].name == name)
                {
                    return iList[i];
                }
            }

        }
        return null;
    }
}
