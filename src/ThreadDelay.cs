/*
 * Offers two kinds of wait: DelayAsync returns a Task.Delay awaitable configured to resume on the
 * captured context, and SetDelay blocks the calling thread.
 */
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Менеджер потоков
/// </summary>
public sealed class ThreadDelay : ISequenceWaiter
{
    public System.Runtime.CompilerServices.ConfiguredTaskAwaitable DelayAsync(int millisecondsTimeout)
    {
        return Task.Delay(millisecondsTimeout).ConfigureAwait(true);
    }

    public void SetDelay(int millisecondsTimeout)
    {
        System.Threading.Thread.Sleep(millisecondsTimeout);
    }
}
