/// <summary>
/// Anything exposing a read-only integer Index.
/// </summary>
public interface IIndexed
{
    int Index { get; }
}
