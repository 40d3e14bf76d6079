// Replacement for the SmartLocalization plugin's LocalizedText component (the plugin is not here):
// sets the Text on its object to the text of its key from the LanguageManager.
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// Sets the text at Start and when SetKey gives a new key (the one language here never changes).
    /// With onlyFont the text is left as it is: the language's font is all it would set, and the one
    /// language here has no font of its own.
    /// </summary>
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey = "INSERT_KEY_HERE";
        public bool onlyFont;

        void Start()
        {
            SetText();
        }

        public void SetKey(string key)
        {
            localizedKey = key;
            SetText();
        }

        void SetText()
        {
            if (onlyFont) return;
            GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
