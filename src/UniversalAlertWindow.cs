using SmartLocalization;

/// <summary>
/// The shop's alert for a purchase that can't be made: no free bag slot, not enough gold for an item
/// (with its price), or not enough crystals. InterfaceController wakes it at load; it hides at Start.
/// </summary>
public class UniversalAlertWindow : AlertWindow
{
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowAndInitAsNotSlot()
    {
        ShowAndInitAsText(GetText("UI.Alert.NotSlot"), GetText("UI.Alert.Ok"));
    }

    public void ShowAndInitAsNotGold(AbstractItem item)
    {
        ShowAndInitAsText(string.Format(GetText("UI.Alert.NotGold"), item.GetBuyAbleParams().Cost), GetText("UI.Alert.Ok"));
    }

    public void ShowAndInitAsNotCrystal()
    {
        ShowAndInitAsText(GetText("UI.Alert.NotCrystal"), GetText("UI.Alert.Ok"));
    }

    static string GetText(string key)
    {
        return LanguageManager.Instance.GetTextValue(key);
    }
}
