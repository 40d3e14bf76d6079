/*
 * Declares only an empty Start method, so it adds no behaviour.
 */
using UnityEngine;

public class CrashHandler : MonoBehaviour
{
    void Start()
    {

    }
}
