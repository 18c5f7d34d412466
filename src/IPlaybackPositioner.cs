/*
 * Moves playback to a position, either awaitably through SeekAsync or directly through
 * SetPosition. The ConfiguredTaskAwaitable can be awaited but not stored as a Task.
 */
using System.Runtime.CompilerServices;

public interface IPlaybackPositioner
{
    ConfiguredTaskAwaitable SeekAsync(int position);

    void SetPosition(int position);
}
