/*
 * Play and pause control, with events for start, stop, pause and resume of playback.
 */
using System;

public interface IPlaybackController
{
    void Play();
    void Pause();
    event EventHandler PlaybackStarted;
    event EventHandler PlaybackStopped;
    event EventHandler PlaybackPaused;
    event EventHandler PlaybackResumed;
}
