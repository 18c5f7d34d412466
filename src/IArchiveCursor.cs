/*
 * Archive navigator that can also step to the next frame, pause, change or reset playback speed,
 * and report playing or seeking; disposable.
 */
using System;

public interface IArchiveCursor : IDisposable, IArchiveNavigator
{
    bool TryMoveNext();
    void SetSpeed(double? speed = null);
    void Pause();
    bool IsPlaying();
    bool IsSeeking();
}
