namespace Core
{
    /// <summary>
    /// Parameter ids (DBParametrData rows) of the daily bonus: the streak and the reward waiting
    /// to be claimed.
    /// </summary>
    public enum DBParamID
    {
        DAILY_BONUS_INFO = 2300,
        DAILY_BONUS_ITEM_1 = 2400
    }
}
