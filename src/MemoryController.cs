/*
 * Logs a received memory warning as an error and unloads assets no longer referenced.
 */
using UnityEngine;

public class MemoryController : MonoBehaviour
{
    public int secondsWait;
    
    public void ReceivedMemoryWarning(string message)
    {
            Debug.LogError("ReceivedMemoryWarning " + message+".Clean assets!");
            UnityEngine.Resources.UnloadUnusedAssets();
    }

}
