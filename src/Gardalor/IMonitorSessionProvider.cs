/*
 * Contract returning a performance monitor session.
 */
namespace Gardalor
{
    public interface IMonitorSessionProvider
    {
        IPerformanceMonitor GetSession();
    }
}
