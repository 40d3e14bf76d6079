/*
 * Loads, shows and disposes of comic prefabs. ShowComics turns a zero-based index into a one-based
 * folder under Resources/Comicses, then instantiates its ComicsPrefab stretched over
 * comicsesParent, on top of its siblings, and starts it. DestroyCurrentComics unloads the comic's
 * sprites and audio, destroys it and frees unused assets. The first comic opens on Start if
 * "comics_1" is unset, and any open comic is torn down when the application pauses outside
 * loading.
 */
using UnityEngine;

public class ComicsController : MonoBehaviour
{

    public static ComicsController instance;

    public const string COMICSES_PATH = "Comicses";

    public Transform comicsesParent;

    public AbstractComics comics;
    private UnityEngine.Object lastComicsPrefab;
    public AudioSource comicsSource;
    public AudioSource grandFatherAudioSource;

    void Start()
    {
        // Uses the static instance set in Awake, which has already run by Start.
        if (!PlayerPrefs.HasKey("comics_1"))
            ComicsController.instance.ShowComics(0);
    }

    public void ShowComics(int i)
    {
        // Index 0 loads Comicses/1/ComicsPrefab.
        i++;
        lastComicsPrefab = Resources.Load(COMICSES_PATH + "/" + i + "/ComicsPrefab");
        var comicsObj = Instantiate(lastComicsPrefab) as GameObject;
        comicsObj.transform.SetParent(comicsesParent);
        comicsObj.transform.localScale = Vector3.one;
        comicsObj.transform.localPosition = Vector3.zero;
        RectTransform trans = comicsObj.GetComponent<RectTransform>();
        trans.anchorMin = Vector2.zero;
        trans.anchorMax = Vector2.one;
        // Anchors spanning 0 to 1 with a zero size delta make the comic fill its parent.
        trans.sizeDelta = Vector3.zero;
        comicsObj.transform.SetAsLastSibling();
        comics = comicsObj.GetComponent<AbstractComics>();
        comics.StartComics();
    }

    public bool IsComicsActive()
    {
        return comics != null;
    }

    public void Awake()
    {
        instance = this;
    }

    public void DestroyCurrentComics()
    {

        // UniversalComics keeps its assets per frame; other comics keep them in images and clips
        // arrays.
        if (comics is UniversalComics)
        {
            UniversalComics u = comics as UniversalComics;
            foreach (var t in u.frames)
            {
                Resources.UnloadAsset(t.sprite.sprite);
                Resources.UnloadAsset(t.voiceSound);
            }
        }
        else
        {
            foreach (var img in comics.images)
            {
                Resources.UnloadAsset(img.sprite);
            }
            foreach (var audio in comics.clips)
            {
                Resources.UnloadAsset(audio);
            }
        }
        Destroy(comics.gameObject);
        comics = null;
        Resources.UnloadUnusedAssets();
        lastComicsPrefab = null;
    }

    void OnApplicationPause(bool value)
    {
        if (LoadingScreen.IS_LOADING_NOW) return;
        if (value && comics != null)
            DestroyCurrentComics();
    }
}
