namespace NorbeLor.EnemyObject.Idol
{
    /// <summary>
    /// An idol's kind; the code names no kind, the scene's idols set it.
    /// </summary>
    public enum IdolType
    {
    }
}
