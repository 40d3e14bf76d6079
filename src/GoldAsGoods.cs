/// <summary>
/// Gold as a prize: winning it adds that much gold to the wallet.
/// </summary>
public class GoldAsGoods : AbstractItem
{
    public override void OnGetByRoll(int count, bool fromRoll = false, UnityEngine.Vector2 position = default(UnityEngine.Vector2))
    {
        Singleton<MoneyController>.Instance.AddMoney(count);
    }
}
