/*
 * Server lifecycle states, declared from startup through working to shutdown.
 */
namespace Gardalor.Nvr.Watchdog
{
    internal enum ServerState
    {
        Starting,
        Working,
        Shutdowning
    }
}
