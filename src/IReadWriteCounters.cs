/// <summary>
/// Exposes read and write counts as separate int getters.
/// </summary>
public interface IReadWriteCounters
{
    int GetReadCount();

    int GetWriteCount();
}
