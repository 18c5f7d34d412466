/// <summary>
/// Exposes a single method that returns an IDispatchQueue for a search session.
/// </summary>
public interface IArchiveProvider
{
    IDispatchQueue GetSearchSession();
}
