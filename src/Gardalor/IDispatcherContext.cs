/*
 * Contract to initialize a context, optionally by name, post callbacks with state to it, and shut
 * it down.
 */
namespace Gardalor
{
    using System.Threading;

    public interface IDispatcherContext
    {
        void Shutdown();
        void Initialize();
        void Initialize(string name);
        void Post(SendOrPostCallback callback, object state);
    }
}
