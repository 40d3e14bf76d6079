/*
 * Marker attribute; UniqueId holds a string field tagged with it.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute { }

public class UniqueId : MonoBehaviour
{
    [UniqueIdentifier]
    public string uniqueId;
}
