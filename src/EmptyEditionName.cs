/// <summary>
/// Название неопределённой редакции.
/// </summary>
internal class EmptyEditionName : EndpointSettings
{
    /// <summary>
    /// Редакция.
    /// </summary>
    public override string EditionName()
    {
        // Always returns an empty string for an edition that is not defined.
        return "";
    }
}
