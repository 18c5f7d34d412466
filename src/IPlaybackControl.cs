using System;

/// <summary>
/// Defines internal playback control that adds speed, pause, seek and end checks to an archive
/// player.
/// </summary>
internal interface IPlaybackControl : IDisposable, IArchivePlayer
{
    bool IsPlaying();

    void SetSpeed(double? speed = null);

    void Pause();

    bool CanSeek();

    bool IsEnded();
}
