/// <summary>
/// Reports two int counters: an accepted count and a rejected count.
/// </summary>
public interface IStatisticsSource
{
    int GetAcceptedCount();
    int GetRejectedCount();
}
