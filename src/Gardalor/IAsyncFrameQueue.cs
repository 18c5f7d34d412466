/*
 * Queues work by integer id as a configured awaitable; Cancel takes that id.
 */
namespace Gardalor
{
    using System.Runtime.CompilerServices;

    public interface IAsyncFrameQueue
    {
        void Cancel(int id);

        ConfiguredTaskAwaitable EnqueueAsync(int id);
    }
}
