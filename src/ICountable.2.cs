/// <summary>
/// Anything that reports a single integer Count.
/// </summary>
public interface ICountable
{
    int Count { get; }
}
