using System;

/// <summary>
/// Источник данных для навигации по архиву.
/// </summary>
internal interface IPlaybackController : IDisposable, IArchiveFrameSearcher {
    /// <summary>
    /// CanPause is queried apart from Pause, so callers can check before pausing.
    /// </summary>
    bool CanPause();
    /// <summary>
    /// The speed is optional, so SetSpeed can be called without a value.
    /// </summary>
    void SetSpeed(double? speed = null);
    void Pause();

    bool IsPaused();

    bool IsAtEnd();
}
