namespace NorbeLor.EnemyObject.Idol
{
    /// <summary>
    /// The way an idol's picture faces, passed in its options under "graphicVector".
    /// </summary>
    public enum GraphicVector
    {
        none,
        up,
        down,
        left,
        right
    }
}
