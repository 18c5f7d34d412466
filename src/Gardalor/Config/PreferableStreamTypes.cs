namespace Gardalor.Config
{
    /// <summary>
    /// Which stream of a camera the client prefers to show: chosen by the client (Auto) or the
    /// optimal one for the cell size (Optimal), the two modes LocalConfig's notes name. Stored in
    /// the client's LocalConfig; the usage report reads it.
    /// </summary>
    public enum PreferableStreamTypes
    {
        Auto,
        Optimal
    }
}
