/// <summary>
/// Contract exposing a single read-only integer Capacity.
/// </summary>
public interface ICountable
{
    int Capacity { get; }
}
