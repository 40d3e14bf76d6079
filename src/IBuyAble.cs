/// <summary>
/// An item that does something of its own when bought.
/// </summary>
public interface IBuyAble
{
    void OnBuy(bool onlyInventory);
}
