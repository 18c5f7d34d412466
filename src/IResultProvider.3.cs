/*
 * Returns byte counters from its one method.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IResultProvider
{
    IByteCounters GetByteCounters();
}
#pragma warning restore 1591
