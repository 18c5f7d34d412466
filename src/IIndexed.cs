/// <summary>
/// Exposes a read-only integer index.
/// </summary>
public interface IIndexed
{
    int Index { get; }
}
