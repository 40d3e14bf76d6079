/*
 * Holds a GUID for an object, parsed from ItemGUIDString. Awake requires the string and stores the
 * parsed value; until then the getter parses the string on every read and throws if it is null or
 * malformed.
 */
using System;

using UnityEngine;

public class GuidForObject : MonoBehaviour
{
    Guid itemGuid = Guid.Empty;
    public string ItemGUIDString;

    public bool IsEditable;
    public Guid ItemGUID
    {
        get{
            if(itemGuid == Guid.Empty)
                return new Guid(ItemGUIDString); 
            else
                return itemGuid;
        }
        set {
            itemGuid = value;
        }
    }

    void Awake()
    {
        if(string.IsNullOrEmpty(ItemGUIDString))
            throw new System.Exception("Generate GUID for prefab!");

        ItemGUID = new Guid(ItemGUIDString);
    }
}
