using System.Security;
using UnityEngine;

public class MapEditorScript : Singleton<MapEditorScript>
{

    /// <summary>
    /// Set in the Inspector; nothing in this class reads either field.
    /// </summary>
    public string Saves_Folder;     // Folder to save assignment
    public string Save_File;        // file where we will save data

    private void Start()
    {

    }

    private void Update()
    {

    }
}
