/// <summary>
/// Exposes one read-only integer count.
/// </summary>
public interface ICountProvider
{
    int Count { get; }
}
