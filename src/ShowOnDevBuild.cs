/*
 * Keeps its GameObject active only in development builds and deactivates it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowOnDevBuild : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(Debug.isDebugBuild);
    }
}
