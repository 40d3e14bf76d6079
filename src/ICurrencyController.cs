/// <summary>
/// A wallet that the shop charges: gold or crystals.
/// </summary>
public interface ICurrencyController
{
    bool CanBuy(int value);
    void Buy(int value);
}
