/// <summary>
/// Название редакции "Ultra".
/// </summary>
internal class UltraEditionName : EndpointSettings
{
    /// <summary>
    /// Редакция.
    /// </summary>
    public override string EditionName()
    {
        // This literal is returned as is on every call and never varies.
        return "Ultra";
    }
}
