/// <summary>
/// Название редакции "Enterprise".
/// </summary>
public class EnterpriseEditionName : EndpointSettings
{
    /// <summary>
    /// Редакция.
    /// </summary>
    public override string EditionName()
    {
        // Always returns this same literal on every call.
        return "Enterprise";
    }
}
