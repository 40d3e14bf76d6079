using SmartLocalization;
using UnityEngine;

/// <summary>
/// Holds the scene's LanguageManager, so that others can follow language changes through it.
/// </summary>
public class LanguageController : MonoBehaviour
{
    public static LanguageController instance;

    public LanguageManager languageManager;

    void Awake()
    {
        instance = this;
        languageManager = LanguageManager.Instance;
    }
}
