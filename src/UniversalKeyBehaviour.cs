/*
 * Component whose Start and Update are empty; it adds no behaviour.
 */
using UnityEngine;

public class UniversalKeyBehaviour : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
