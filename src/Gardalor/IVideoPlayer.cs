/*
 * Disposable archive video player contract. It looks up fragments in a time range or a frame at a
 * time, then plays, pulls or requests frames in either direction at a given speed, and stops.
 * IsSeeking, IsBusy and IsPlaying report the player's state.
 */
namespace Gardalor
{
    using Gardalor.NewArchive;
    using System;

    public interface IVideoPlayer : IDisposable
    {
        void FindFragments(DateTime fromTime, DateTime toTime);
        void FindVideoFrame(DateTime findTime);
        /// <summary>
        /// Returns an ArchiveFrameItem directly, taking a timeout in milliseconds and a group id.
        /// Optional flags restrict output to I-frames, to I-frames from the database, or to a
        /// single video frame.
        /// </summary>
        ArchiveFrameItem GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
        /// <summary>
        /// Play is the only method that lists searchType last among its optional parameters, so
        /// positional calls must follow each method's own order.
        /// </summary>
        void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);
        /// <summary>
        /// Takes maxSequentialCommands, which Play and GetNextFrames do not, and returns nothing,
        /// unlike GetNextFrames.
        /// </summary>
        void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
        void Stop();

        bool IsSeeking { get; }

        bool IsBusy { get; }

        bool IsPlaying { get; }
    }
}
