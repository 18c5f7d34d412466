/*
 * Plays archive video for one channel by turning ChannelFrameSource callbacks into a bounded frame
 * queue that SearchArchive drains. When more than 4000 frames are queued, the source is stopped
 * and the timestamp of the latest frame is kept. Once SearchArchive sees fewer than 2000, it
 * replays from that time with the saved parameters and drops older frames. SeekTo marks a seek:
 * the next seek frame clears the queue, becomes the current result and fires the seek callback. A
 * direction change or Stop makes the next SearchArchive restart playback with its own arguments.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Common.Records.Video.ArchiveFramesProvider;
using Common.Records.Video.ArchiveFramesProvider.Sources;
using Gardalor.NewArchive;

namespace Common.Records.Video.ExternalArchiveProvider
{
    internal partial class ChannelArchivePlayer : IDisposable, IArchivePlayer
    {
        public Guid StreamId { get { return streamId; } private set { streamId = value; } }
        public ArchiveFrame GetCurrentResult() { return LastFrameWithReqIdEx.GetObjectCopy(); }
        public void SetCurrent(ArchiveFrame frame) { LastFrameWithReqIdEx.SetObject(frame); }

        private const int QueueCapacity = 10000;
        /// <summary>
        /// Reading pauses above 4000 queued frames and resumes below 2000; the gap of 2000 keeps
        /// the source from stopping and restarting on every frame.
        /// </summary>
        private const int PauseThreshold = 4000;
        private const int ResumeThreshold = 2000;

        public ChannelArchivePlayer(ChannelFrameSource frameSource, Action<Guid, ArchiveFrame> resultAdded, Action<Guid, ArchiveFrame> seekCompleted, Action<Guid, DateTime, DateTime, List<VideoFragment>> fragmentsFound)
        {
            frameQueue = new DataQueue<ArchiveFrame>(QueueCapacity, false, false);
            // Starting with a pending restart makes the first SearchArchive call Play regardless
            // of direction.
            needsRestart = true;
            syncRoot = new object();

            channelFrameSource = frameSource;
            StreamId = channelFrameSource._pRQAixYfyzxyLzGqLrbV4Emjlne;

            // The keeper shares syncRoot; GetCurrentResult hands out a copy rather than the stored
            // frame.
            LastFrameWithReqIdEx = new ObjectKeeper<ArchiveFrame>(syncRoot);

            channelFrameSource._1Rl3ZZiCOvjwyssbIa801ymmqZe(OnFrameReceived);
            channelFrameSource._vb6MsZnih83bs8y0yxedJvcCPtF(OnSeekFrameReceived);
            channelFrameSource._p0Ympagck16ItmYK3ZMbaQwNykH(OnFragmentsFound);

            onResultAdded = resultAdded;
            onSeekCompleted = seekCompleted;
            onFragmentsFound = fragmentsFound;
        }

        private void OnFragmentsFound(Guid id, DateTime from, DateTime to, List<VideoFragment> fragments)
        {
            if (onFragmentsFound == null) return;
            onFragmentsFound.Invoke(id, from, to, fragments);
        }

        private void OnSeekFrameReceived(Guid id, ArchiveFrame frame)
        {
            // Only the first seek frame after SeekTo completes the seek; later seek frames are
            // queued like ordinary frames.
            if (isSeeking)
            {
                frameQueue.Clear();
                isSeeking = false;
                SetCurrent(frame);
                if (onSeekCompleted != null)
                    onSeekCompleted(id, frame);
            }
            else
            {
                frameQueue.Enqueue(frame.FilteredClone());
            }
        }

        private void OnFrameReceived(Guid id, ArchiveFrame frame)
        {
            // A frame without payload has no timestamp to compare, so it is queued even while
            // reading is paused or resuming.
            if (frame.frame == null)
            {
                frameQueue.Enqueue(frame.FilteredClone());
                return;
            }

            // After a resume, frames older than the pause point were already queued before the
            // stop, so they are skipped.
            if (isResuming && frame.frame.FrameWrapper.TimeStamp < resumeTime)
                return;

            if (!isReadingPaused)
                frameQueue.Enqueue(frame.FilteredClone());

            // The first frame accepted after a resume ends resume mode, so later frames are no
            // longer filtered by time.
            if (isResuming)
                isResuming = false;

            // Example: when a frame arrives with 4001 frames queued, the source stops and that
            // frame's timestamp becomes resumeTime.
            if (!isReadingPaused && frameQueue.Count > PauseThreshold)
            {
                channelFrameSource.Stop();
                isReadingPaused = true;

                resumeTime = frame.frame.FrameWrapper.TimeStamp;
            }
        }

        public void AddResult(ArchiveFrame frame)
        {
            if (onResultAdded != null)
                onResultAdded(channelFrameSource._pRQAixYfyzxyLzGqLrbV4Emjlne, frame);
        }

        public void SeekTo(DateTime time)
        {
            // Clearing the pause and resume flags keeps later frames from being dropped by the
            // time filter or by the pause.
            isSeeking = true;
            isResuming = false;
            isReadingPaused = false;
            channelFrameSource.FindVideoFrame(time);
        }

        public void PlayRange(DateTime from, DateTime to)
        {
            channelFrameSource.FindFragments(TimeOffsetHelper._fqWKk4pk50mUKGKE6wm149Fm7Qh(from, -1d), TimeOffsetHelper._fqWKk4pk50mUKGKE6wm149Fm7Qh(to, 1d));
        }

        public ArchiveFrame SearchArchive(bool isForward, double playbackRate, bool isPaused, bool isPreview, int frameSkip, int maxFrames, Guid requestId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool isSynchronized = false, bool isAudioEnabled = false, bool isOverlayEnabled = false)
        {
            // New arguments such as the rate are applied only on a direction change or a pending
            // restart; otherwise playback continues with the earlier ones.
            if (lastIsForward != isForward || needsRestart)
            {
                needsRestart = false;

                lastIsForward = isForward;

                // Frames queued for the previous direction or run are dropped before the new Play.
                frameQueue.Clear();

                isResuming = false;
                isReadingPaused = false;

                // These parameters are kept so that the resume below can replay with the same
                // settings, changing only the start time.
                playParameters = new PlayParameters
                {
                    isForward = isForward,
                    playbackRate = playbackRate,
                    isPaused = isPaused,
                    isPreview = isPreview,
                    frameSkip = frameSkip,
                    isAudioEnabled = isAudioEnabled,
                    isSynchronized = isSynchronized,
                    isOverlayEnabled = isOverlayEnabled,
                    searchType = searchType,
                    startTime = startTime
                };
                channelFrameSource.Play(isForward, playbackRate, isPaused, isPreview, frameSkip, startTime, isSynchronized, isAudioEnabled, isOverlayEnabled, searchType);
            }

            // Example: paused with 1999 frames queued, playback restarts from resumeTime; the
            // isResuming check stops a second Play before the first new frame arrives.
            if (isReadingPaused && frameQueue.Count < ResumeThreshold && !isResuming)
            {
                isResuming = true;
                isReadingPaused = false;

                playParameters.startTime = resumeTime;
                channelFrameSource.Play(playParameters.isForward, playParameters.playbackRate, playParameters.isPaused, playParameters.isPreview, playParameters.frameSkip, playParameters.startTime, playParameters.isSynchronized, playParameters.isAudioEnabled, playParameters.isOverlayEnabled, playParameters.searchType);
            }

            // Returns the next queued frame, with the wait bounded by the 60000 passed to Dequeue.
            return frameQueue.Dequeue(60000);
        }

        /// <summary>
        /// Neither state is tracked; both always report false.
        /// </summary>
        public bool IsPaused { get { return false; } }
        public bool IsMuted { get { return false; } }

        public void Stop()
        {
            // The next SearchArchive will clear the queue and call Play again.
            needsRestart = true;

            isResuming = false;
            isReadingPaused = false;

            channelFrameSource.Stop();
        }

        public Guid ChannelId { get { return channelFrameSource._9g5mOjZu3U0dbNV5fgUc5Ek2S5n; } set { channelFrameSource._9g5mOjZu3U0dbNV5fgUc5Ek2S5n = value; } }

        public void Dispose()
        {
            channelFrameSource.Dispose();
            frameQueue.Clear();
        }

        private Guid streamId;

        private bool isReadingPaused;
        private bool isResuming;

        private readonly Action<Guid, ArchiveFrame> onResultAdded;
        private readonly Action<Guid, ArchiveFrame> onSeekCompleted;
        private readonly Action<Guid, DateTime, DateTime, List<VideoFragment>> onFragmentsFound;

        private readonly DataQueue<ArchiveFrame> frameQueue;
        /// <summary>
        /// Timestamp of the frame that caused the pause; it is the start time used when reading
        /// resumes.
        /// </summary>
        private DateTime resumeTime;

        private PlayParameters playParameters;

        private bool needsRestart;
        private bool lastIsForward;

        /// <summary>
        /// Set by SeekTo and cleared by the first seek frame that follows.
        /// </summary>
        private bool isSeeking;

        protected readonly object syncRoot;
        protected readonly ObjectKeeper<ArchiveFrame> LastFrameWithReqIdEx;

        private class PlayParameters
        {
            public bool isForward;
            public double playbackRate;
            public bool isPaused;
            public bool isPreview;
            public int frameSkip;
            public DateTime? startTime;
            public bool isSynchronized;
            public bool isAudioEnabled;
            public bool isOverlayEnabled;
            public SearchTypes searchType;
        }
    }
}
