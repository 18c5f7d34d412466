/// <summary>
/// Exposes a single integer priority and leaves its ordering to whoever consumes it.
/// </summary>
public interface IPrioritized
{
    int Priority { get; }
}
