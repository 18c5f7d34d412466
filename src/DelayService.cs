/*
 * Offers two ways to wait a given number of milliseconds: SeekAsync returns an awaitable
 * Task.Delay, while SetPosition blocks the calling thread.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

public sealed class DelayService : IPlaybackPositioner
{
    public ConfiguredTaskAwaitable SeekAsync(int millisecondsDelay)
    {
        return Task.Delay(millisecondsDelay).ConfigureAwait(true);
    }

    public void SetPosition(int millisecondsDelay)
    {
        Thread.Sleep(millisecondsDelay);
    }
}
