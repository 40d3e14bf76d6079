/*
 * Finds, by a linear scan in list order, the first GameObject or component owner whose
 * GuidForObject matches a GUID, and returns null when none does. Entries without a GuidForObject
 * are skipped.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class PrefabSearcher
{
    public static GameObject Search(IEnumerable<GameObject> list, string guid)
    {
        try
        {
            Guid g = new Guid(guid);
            return Search(list, g);
        }
        catch(Exception)
        {

            return null;
        }
    }

    public static GameObject Search(IEnumerable<GameObject> list, Guid guid)
    {
        foreach(GameObject go in list)
        {
            if(IfGuidEquality(go, guid))
            {
                return go;
            }
        }
        return null;
    }

    public static GameObject Search(IEnumerable<Component> list, string guid)
    {
        try
        {
            Guid g = new Guid(guid);
            return Search(list, g);
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static GameObject Search(IEnumerable<Component> list, Guid guid)
    {
        foreach(var item in list)
        {
            if(IfGuidEquality(item, guid))
            {
                return item.gameObject;
            }
        }
        return null;
    }

    private static bool IfGuidEquality(GameObject go, Guid g)
    {
        GuidForObject guidForObject = go.GetComponent<GuidForObject>();
        // Objects without a GuidForObject compare false; reading ItemGUID can still throw on a
        // malformed string.
        return guidForObject && guidForObject.ItemGUID == g;
    }

    private static bool IfGuidEquality(Component co, Guid g)
    {
        return IfGuidEquality(co.gameObject, g);
    }
}
