using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen over the start: opens the save, wakes the game, stores the game version,
/// waits until the map is loaded (or generated and saved), marks the save as made and ends.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public static bool IS_LOADING_NOW;
    public static bool loadedMap;

    /// <summary>
    /// The game's objects, inactive in the scene until the save is open, since their Awake reads it.
    /// </summary>
    public GameObject game;

    void Start()
    {
        IS_LOADING_NOW = true;
        loadedMap = false;
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        yield return StartCoroutine(DBController.Instance.InitDB());
        game.SetActive(true);

        // SaveCurrentVersion reads SocialWindowsController.instance, which its Start sets.
        yield return null;
        DBController.Instance.SaveCurrentVersion();

        while (!loadedMap)
            yield return null;

        // Without this row SQLiteController clears the save on the next start.
        if (DBController.Instance.GetParamData((int)ParamsName.IntroIsWatched) == null)
            DBController.Instance.AddObject<DBParametrData>(new DBParametrData((int)ParamsName.IntroIsWatched) { BoolValue = true });

        IngameTutorial.instance.OnLoadFinish();
        IS_LOADING_NOW = false;
    }
}
