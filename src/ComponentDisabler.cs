/*
 * Declares empty Start and Update methods, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ComponentDisabler : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
