using System;

/// <summary>
/// Thrown by InventoryItemsController.BuyItem when the wallet of the item's currency holds less
/// than its price.
/// </summary>
public class NotEnoughMoneyException : Exception
{
    public BuyAbleItem.CurrencyType currency;
    public int price;
}
