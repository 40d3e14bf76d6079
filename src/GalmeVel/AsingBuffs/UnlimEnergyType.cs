namespace GalmeVel.AsingBuffs
{
    /// <summary>
    /// A bought unlimited-energy period: a week, a month, or for good.
    /// </summary>
    public enum UnlimEnergyType
    {
        WEEK,
        MONTH,
        MAX
    }
}
