/*
 * Finds the GameObject whose GuidForObject carries a given GUID in a list, caching a
 * GUID-to-object map for each list instance. The cache holds each list only through a
 * WeakReference, so a list that has been garbage collected loses its entry the next time a lookup
 * misses. The first search on a list builds the whole map in one pass, and later searches on that
 * same instance read only the map, so changes made to the list afterwards are not seen. The string
 * overloads parse the GUID and turn any exception into a logged null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// experemental
/// </summary>
[Obsolete("Expremental, hash for lists")]
public static class ExPrefabSearcher
{
    /// <summary>
    /// Keys are matched by scanning every entry and comparing each Target with the list by
    /// reference, not by dictionary lookup, since each search wraps the list in a new
    /// WeakReference.
    /// </summary>
    private static Dictionary<WeakReference, SortedDictionary<Guid, GameObject>> hash;

    static ExPrefabSearcher()
    { 
        hash = new Dictionary<WeakReference, SortedDictionary<Guid, GameObject>>();
    }

    private static GameObject SearchInHash(IEnumerable<Component> list, Guid guid)
    {
        List<WeakReference> keysToClear = new List<WeakReference>(hash.Count);

        foreach(var item in hash)
        {
            if(item.Key.IsAlive)
            {
                if(item.Key.Target == list)
                {
                    // On a cache hit, a guid absent from the map returns null, as a miss does.
                    return item.Value.ContainsKey(guid) ? item.Value[guid] : null;
                }
            }
            else
            {
                // Entries whose list was collected are removed only on a cache miss. A hit returns
                // before any clearing.
                keysToClear.Add(item.Key);
            }
        }
        
        foreach(var item in keysToClear)
        {
            hash.Remove(item);
        }

        //for normal ability to compare as reference type
        WeakReference objectReference = new WeakReference(list);

        SortedDictionary<Guid, GameObject> currentSearchObject = new SortedDictionary<Guid, GameObject>();
        GameObject result = null;

        foreach(var item in list)
        {
            var guidForObject = item.GetComponent<GuidForObject>();
            if(guidForObject)
            {
                // SortedDictionary.Add throws on a duplicate key, so two objects sharing a GUID in
                // one list make the first search on that list throw before anything is cached.
                currentSearchObject.Add(guidForObject.ItemGUID, item.gameObject);
                // Keeps the first match in list order, while the loop still completes the map so
                // later searches need not rescan.
                if(!result && guidForObject.ItemGUID == guid)
                {
                    result = item.gameObject;
                }
            }
            else
            {
                Debug.Log("Cannot hash, no GUID on object "+item.name);
            }
        }

        // The map is cached even when nothing matched, so a later search on this list for an
        // object added after now still returns null.
        hash.Add(objectReference, currentSearchObject);

        return result;
    }

    private static GameObject SearchInHash(IEnumerable<GameObject> list, Guid guid)
    {
        List<WeakReference> keysToClear = new List<WeakReference>(hash.Count);

        foreach(var item in hash)
        {
            if(item.Key.IsAlive)
            {
                if(item.Key.Target == list)
                {
                    return item.Value.ContainsKey(guid) ? item.Value[guid] : null;
                }
            }
            else
            {
                keysToClear.Add(item.Key);
            }
        }

        foreach(var item in keysToClear)
        {
            hash.Remove(item);
        }

        //for normal ability to compare as reference type
        WeakReference objectReference = new WeakReference(list);

        SortedDictionary<Guid, GameObject> currentSearchObject = new SortedDictionary<Guid, GameObject>();
        GameObject result = null;

        foreach(var item in list)
        {
            var guidForObject = item.GetComponent<GuidForObject>();
            if(guidForObject)
            { 
                currentSearchObject.Add(guidForObject.ItemGUID, item);
                if(!result && guidForObject.ItemGUID == guid)
                {
                    result = item;
                }
            }
            else
            {
                Debug.Log("Cannot hash, no GUID on object " + item.name);
            }
        }
        hash.Add(objectReference, currentSearchObject);



        return result;
    }

    public static GameObject Search(IEnumerable<GameObject> list, string guid)
    {
        try
        {
            // new Guid throws on a malformed string; the catch also covers exceptions from the
            // search itself, and both end in a logged null.
            Guid g = new Guid(guid);
            return Search(list, g);
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    public static GameObject Search(IEnumerable<GameObject> list, Guid guid)
    {
        return SearchInHash(list, guid);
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
        return SearchInHash(list, guid);
    }

}
