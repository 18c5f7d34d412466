/*
 * Playback control contract covering play state, speed, volume, stepping, and seeking by frame
 * index, by seconds or to a time.
 */
using System;

public interface IPlaybackControl
{
    void SetSpeed(int speed);

    void Play();

    void Pause();

    void StepForward();

    void StepBackward();

    void JumpToFrame(int frame);

    void SeekBySeconds(int seconds);

    void SetVolume(int volume);

    void SeekToTime(DateTime time);

    void Stop();
}
