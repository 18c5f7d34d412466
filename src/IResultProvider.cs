/// <summary>
/// Returns transfer counters as the result.
/// </summary>
public interface IResultProvider
{
    ITransferCounters GetResult();
}
