namespace NorbeLor.Tunnel
{
    /// <summary>
    /// Which gate pair a tunnel gate belongs to: two gates of one type lead into each other. Saved
    /// as a byte in DBDataTunnel and as numbers in its bought-types list; the code names no type,
    /// the scene's gates set them.
    /// </summary>
    public enum TunnelType : byte
    {
    }
}
