using System;

/// <summary>
/// An item's shop terms: the currency and cost, whether the bought item goes into a bag slot, and
/// the text key of its description.
/// </summary>
[Serializable]
public class BuyAbleItem
{
    public enum CurrencyType
    {
        Gold,
        Crystal,
        Real
    }

    public CurrencyType Currency;
    public int Cost;
    public bool puttingInSlot;
    public string description;
}
