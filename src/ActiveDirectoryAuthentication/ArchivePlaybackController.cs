/*
 * Controls playback of one archive: it wraps an ArchiveReader, sends frames through a FrameStream
 * to subscribers, and remembers the latest picture. SeekTo, Play, PlayFast and Stop run under
 * playbackLock. Each records a receiver action, builds a PlaybackRequest and stops the current
 * stream; the first three then ask PlaybackSearcher whether the reader must restart, store the
 * request and, if a restart is needed, restart the reader before telling the stream how to run.
 * RestartReader stops the reader, replaces the FrameStream wired to this object's handlers, and
 * starts the reader again with the stored request and a copy of the last picture. Each received
 * frame that has a timestamp schedules a background resume, which takes the same lock. Subscriber
 * lists change through compare-and-swap loops rather than locks.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ActiveDirectoryAuthentication
{
    class ArchivePlaybackController :
        FrameSourceBase,
        IArchivePlayer,
        IDisposable
    {

        /// <summary>
        /// Created in the constructor and disposed in Dispose; it produces the frames and the
        /// fragment notifications.
        /// </summary>
        private readonly ArchiveReader archiveReader;

        /// <summary>
        /// Set on the first Dispose call so that later calls return at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Holds the latest result of type Picture; it was built with lastPictureLock, and
        /// RestartReader passes a copy of it to the reader.
        /// </summary>
        private readonly ObjectKeeper<FrameSearchResult> lastPicture;


        /// <summary>
        /// Dispose also takes this lock explicitly while clearing the kept picture.
        /// </summary>
        private readonly object lastPictureLock = new object();

        /// <summary>
        /// Null until RestartReader first runs, and replaced only by RecreateStream.
        /// </summary>
        private FrameStream frameStream;

        /// <summary>
        /// Guards only reads and writes of the frameStream reference, not the calls made on the
        /// stream.
        /// </summary>
        private readonly object streamLock = new object();

        /// <summary>
        /// Serializes the playback commands and ResumeTask, so request updates and reader restarts
        /// never interleave.
        /// </summary>
        private readonly object playbackLock = new object();

        /// <summary>
        /// Replaced each time a frame schedules a resume; cancelling it only stops a resume task
        /// that has not started running yet.
        /// </summary>
        private CancellationTokenSource resumeCancellation = new CancellationTokenSource();

        /// <summary>
        /// Holds the current PlaybackRequest and decides whether a new request needs a reader
        /// restart; positionNotifier is built on it too.
        /// </summary>
        private readonly PlaybackSearcher searcher;

        private readonly PositionNotifier positionNotifier;

        private Action<Guid, FrameSearchResult> pictureReceived;

        private Action<Guid, FrameSearchResult> frameReceived;

        private Action<Guid, DateTime, DateTime, List<VideoFragment>> fragmentsFound;

        /// <summary>
        /// The kind of the last command; it is written under playbackLock and read by Play and
        /// PlayFast to decide the fromStop flag.
        /// </summary>
        private ArchiveFrameReceiverAction receiverAction;

        private readonly Guid archiveId;

        public ArchivePlaybackController(ArchiveSession session, Guid id, User user)
        {
            // archiveId must be assigned before the ArchiveReader is built, because GetArchiveId()
            // is passed to that constructor.
            archiveId = id;

            lastPicture =
                new ObjectKeeper<FrameSearchResult>(lastPictureLock);

            searcher = new PlaybackSearcher();

            positionNotifier =
                new PositionNotifier(searcher);

            archiveReader =
                new ArchiveReader(session, GetArchiveId(), user, null, false);

            archiveReader.AddFragmentsFound(OnFragmentsFound);
        }


        /// <summary>
        /// Delegates are immutable, so the loop builds a combined list from the value it saw and
        /// swaps it in only if the field still holds that value. If another thread changed the
        /// field first, the loop retries with the new value.
        /// </summary>
        public void AddPictureReceived(Action<Guid, FrameSearchResult> handler)
        {
            Action<Guid, FrameSearchResult> current = this.pictureReceived;
            Action<Guid, FrameSearchResult> seen;
            do
            {
                seen = current;
                Action<Guid, FrameSearchResult> combined = (Action<Guid, FrameSearchResult>)Delegate.Combine(seen, handler);
                current = Interlocked.CompareExchange(ref this.pictureReceived, combined, seen);
            }
            while (current != seen);
        }

        /// <summary>
        /// Removing a handler that was never added leaves the list unchanged; removing the last
        /// handler sets the field to null.
        /// </summary>
        public void RemovePictureReceived(Action<Guid, FrameSearchResult> handler)
        {
            Action<Guid, FrameSearchResult> current = this.pictureReceived;
            Action<Guid, FrameSearchResult> seen;
            do
            {
                seen = current;
                Action<Guid, FrameSearchResult> remaining = (Action<Guid, FrameSearchResult>)Delegate.Remove(seen, handler);
                current = Interlocked.CompareExchange(ref this.pictureReceived, remaining, seen);
            }
            while (current != seen);
        }

        /// <summary>
        /// Same compare-and-swap loop as AddPictureReceived, applied to the frame subscribers.
        /// </summary>
        public void AddFrameReceived(Action<Guid, FrameSearchResult> handler)
        {
            Action<Guid, FrameSearchResult> current = this.frameReceived;
            Action<Guid, FrameSearchResult> seen;
            do
            {
                seen = current;
                Action<Guid, FrameSearchResult> combined = (Action<Guid, FrameSearchResult>)Delegate.Combine(seen, handler);
                current = Interlocked.CompareExchange(ref this.frameReceived, combined, seen);
            }
            while (current != seen);
        }

        public void RemoveFrameReceived(Action<Guid, FrameSearchResult> handler)
        {
            Action<Guid, FrameSearchResult> current = this.frameReceived;
            Action<Guid, FrameSearchResult> seen;
            do
            {
                seen = current;
                Action<Guid, FrameSearchResult> remaining = (Action<Guid, FrameSearchResult>)Delegate.Remove(seen, handler);
                current = Interlocked.CompareExchange(ref this.frameReceived, remaining, seen);
            }
            while (current != seen);
        }

        /// <summary>
        /// Subscribers here receive the fragment results that OnFragmentsFound passes on from the
        /// reader.
        /// </summary>
        public void AddFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler)
        {
            Action<Guid, DateTime, DateTime, List<VideoFragment>> current = this.fragmentsFound;
            Action<Guid, DateTime, DateTime, List<VideoFragment>> seen;
            do
            {
                seen = current;
                Action<Guid, DateTime, DateTime, List<VideoFragment>> combined = (Action<Guid, DateTime, DateTime, List<VideoFragment>>)Delegate.Combine(seen, handler);
                current = Interlocked.CompareExchange(ref this.fragmentsFound, combined, seen);
            }
            while (current != seen);
        }

        public void RemoveFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler)
        {
            Action<Guid, DateTime, DateTime, List<VideoFragment>> current = this.fragmentsFound;
            Action<Guid, DateTime, DateTime, List<VideoFragment>> seen;
            do
            {
                seen = current;
                Action<Guid, DateTime, DateTime, List<VideoFragment>> remaining = (Action<Guid, DateTime, DateTime, List<VideoFragment>>)Delegate.Remove(seen, handler);
                current = Interlocked.CompareExchange(ref this.fragmentsFound, remaining, seen);
            }
            while (current != seen);
        }

        /// <summary>
        /// Read and written without a lock; every write happens inside a playbackLock section.
        /// </summary>
        public ArchiveFrameReceiverAction GetReceiverAction() {
            return receiverAction;
        }
        private void SetReceiverAction(ArchiveFrameReceiverAction action) {
            receiverAction = action;
        }

        public Guid GetArchiveId()
        {
            return archiveId;
        }

        public bool IsSourceReady()
        {
            return archiveReader.IsSourceReady();
        }

        /// <summary>
        /// Archive playback never reports itself as live.
        /// </summary>
        public bool IsLive()
        {
            return false;
        }

        public bool IsActive()
        {
            return archiveReader.IsActive();
        }

        /// <summary>
        /// A second call returns immediately. The kept picture is cleared under lastPictureLock
        /// after the reader has been disposed.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }


            disposed = true;

            archiveReader.Dispose();

            lock (lastPictureLock)
            {
                lastPicture.ClearObject();
            }
        }

        public void SeekTo(DateTime time)
        {
            lock (playbackLock)
            {
                SetReceiverAction(ArchiveFrameReceiverAction.Find);

                // A forward, speed-1 request for a single video frame with no sound and a buffer
                // of one, at the nearest frame to time. Because a start time is set,
                // RestartReader's checks for this one-frame request pass.
                PlaybackRequest request = new PlaybackRequest(
                   true,
                   1,
                   true,
                   false,
                   1,
                   time,
                   false,
                   false,
                   true,
                   SearchTypes.Nearest,
                   Guid.Empty);

                // The old stream is halted before the searcher receives the new request.
                StopStream();

                // A seek jumps to a new position, so the position tracking starts over.
                positionNotifier.Reset();

                bool needsRestart =
                    searcher.NeedsRestart(request, true);

                searcher.SetRequest(request, true);


                // Without a restart, the running reader and stream continue and the new request
                // takes effect only through the searcher.
                if (needsRestart)
                {
                    RestartReader();
                }

                // GetStream returns null before any restart has happened, so this call needs a
                // stream created by an earlier RestartReader.
                StartStreamSeek(request.Forward, request.Speed);
            }
        }

        public void Play(
               bool forward,
               double speed,
               bool canSkipFrames,
               bool loadSound,
               int maxBufferedFrames,
               DateTime? startTime = null,
               bool forceOnlyIFrames = false,
               bool forceOnlyIFromDb = false,
               bool oneVideoFrameOnly = false,
               SearchTypes searchType = SearchTypes.Nearest)
        {
            lock (playbackLock)
            {
                // Read before SetReceiverAction overwrites the action. It is true when the
                // previous command was a seek or a stop, and it reaches the stream as fromStop.
                bool pre =
                    GetReceiverAction() == ArchiveFrameReceiverAction.Find ||
                    GetReceiverAction() == ArchiveFrameReceiverAction.Stop;


                SetReceiverAction(
                    forward ? ArchiveFrameReceiverAction.Play : ArchiveFrameReceiverAction.Rewind);


                PlaybackRequest request = new PlaybackRequest(
                    forward,
                    speed,
                    canSkipFrames,
                    loadSound,
                    maxBufferedFrames,
                    startTime,
                    forceOnlyIFrames,
                    forceOnlyIFromDb,
                    oneVideoFrameOnly,
                    searchType,
                    Guid.Empty);

                StopStream();

                bool needsRestart;
                // An explicit start time always resets positions and forces a restart; otherwise
                // the searcher decides.
                if (startTime != null)
                {
                    positionNotifier.Reset();

                    needsRestart = true;
                }
                else
                {
                    needsRestart = searcher.NeedsRestart(request, false);
                }

                searcher.SetRequest(request, true);

                if (needsRestart)
                {
                    RestartReader();
                }

                StartStreamPlay(request.Forward, request.Speed, pre);
            }
        }

        public void PlayFast(
            bool forward,
            double speed,
            bool canSkipFrames,
            bool loadSound,
            int maxBufferedFrames,
            int timeoutMs,
            SearchTypes searchType = SearchTypes.Nearest,
            DateTime? startTime = null,
            bool forceOnlyIFrames = false,
            bool forceOnlyIFromDb = false,
            bool oneVideoFrameOnly = false)
        {
            // Follows the same sequence as Play but sets the wait variants of the actions, asks
            // the searcher about a restart even when a start time is given, and starts the stream
            // with PlayFast.
            lock (playbackLock)
            {
                bool pre =
                    GetReceiverAction() == ArchiveFrameReceiverAction.Find ||
                    GetReceiverAction() == ArchiveFrameReceiverAction.Stop;


                SetReceiverAction(
                    forward ? ArchiveFrameReceiverAction.PlayAndWait : ArchiveFrameReceiverAction.RewindAndWait);


                PlaybackRequest request = new PlaybackRequest(
                   forward,
                   speed,
                   canSkipFrames,
                   loadSound,
                   timeoutMs,
                   startTime,
                   forceOnlyIFrames,
                   forceOnlyIFromDb,
                   oneVideoFrameOnly,
                   searchType,
                   Guid.Empty);

                StopStream();


                bool needsRestart =
                    searcher.NeedsRestart(request, false);

                searcher.SetRequest(request, true);


                if (needsRestart)
                {
                    RestartReader();
                }

                // Uses the method parameters directly; they match request.Forward and
                // request.Speed.
                StartStreamFast(forward, speed, pre);
            }
        }

        /// <summary>
        /// Only the stream is stopped; the reader keeps running. The Stop action makes the next
        /// Play or PlayFast pass fromStop as true.
        /// </summary>
        public void Stop()
        {
            lock (playbackLock)
            {
                SetReceiverAction(ArchiveFrameReceiverAction.Stop);

                StopStream();
            }
        }

        /// <summary>
        /// Runs outside playbackLock; results come back through OnFragmentsFound.
        /// </summary>
        public void FindFragments(DateTime fromTime, DateTime toTime)
        {
            archiveReader.FindFragments(
                fromTime,
                toTime);
        }

        /// <summary>
        /// The StartStream helpers act on whichever stream is current when they are called.
        /// </summary>
        private void StartStreamFast(bool forward, double speed, bool fromStop)
        {
            FrameStream stream = GetStream();

            stream.PlayFast(forward, speed, fromStop);
        }

        private void StartStreamPlay(bool forward, double speed, bool fromStop)
        {
            FrameStream stream = GetStream();

            stream.Play(forward, speed, fromStop);
        }

        private void StartStreamSeek(bool forward, double speed)
        {
            FrameStream stream = GetStream();

            stream.Seek(forward, speed);
        }

        /// <summary>
        /// The null check covers the period before the first RestartReader has created a stream.
        /// </summary>
        private void StopStream()
        {
            FrameStream stream =
                GetStream();

            stream?.Stop();
        }

        /// <summary>
        /// The old stream is unsubscribed before it is disposed, so its late events no longer reach
        /// this object. The new stream shares positionNotifier, and it is published under
        /// streamLock only after its handlers are attached.
        /// </summary>
        private FrameStream RecreateStream(int maxBufferedFrames)
        {
            FrameStream oldStream =
                GetStream();


            if (oldStream != null)
            {
                oldStream.RemoveFrameReceived(OnFrameReceived);
                oldStream.RemovePictureReceived(OnPictureReceived);
                oldStream.Dispose();
            }


            FrameStream newStream = new FrameStream(
                maxBufferedFrames,
                positionNotifier);

            newStream.AddFrameReceived(OnFrameReceived);
            newStream.AddPictureReceived(OnPictureReceived);


            lock (streamLock)
            {
                frameStream = newStream;
            }


            return newStream;
        }

        /// <summary>
        /// Copies the reference under the lock; the caller uses that copy outside the lock.
        /// </summary>
        private FrameStream GetStream()
        {
            FrameStream stream;

            lock (streamLock)
            {
                stream = frameStream;
            }

            return stream;
        }

        /// <summary>
        /// Called by the FrameStream. It keeps the picture first, then schedules a resume, and then
        /// forwards the result to subscribers with this archive's id.
        /// </summary>
        private void OnFrameReceived(FrameSearchResult result)
        {
            KeepLastPicture(result);

            // If FrameInfo or FrameWrapper is missing, the timestamp is null and no resume is
            // scheduled.
            ScheduleResume(result.FrameInfo?.FrameWrapper?.TimeStamp);

            frameReceived?.Invoke(GetArchiveId(), result);
        }

        private void OnPictureReceived(FrameSearchResult result)
        {
            KeepLastPicture(result);

            pictureReceived?.Invoke(GetArchiveId(), result);
        }

        /// <summary>
        /// Only results that have FrameInfo and are of type Picture replace the kept picture; other
        /// results leave it unchanged.
        /// </summary>
        private void KeepLastPicture(FrameSearchResult result)
        {
            if (result.FrameInfo != null &&
                result.FrameType == FrameTypes.Picture)
            {
                lastPicture.SetObject(result);
            }
        }

        private void ScheduleResume(DateTime? time)
        {
            if (!time.HasValue)
            {
                return;
            }


            // A resume task that is already running is not stopped by this cancel; it simply waits
            // for playbackLock.
            resumeCancellation?.Cancel();

            resumeCancellation = new CancellationTokenSource();


            Task task = Task.Run(
                ResumeTask,
                resumeCancellation.Token);
        }

        /// <summary>
        /// Must run under playbackLock, as it does from ResumeTask. It replaces the request with a
        /// forward, speed-1 request with sound, a buffer size from BufferSettings and the current
        /// start time. It does not call a StartStream method or change the receiver action.
        /// </summary>
        private void ResumePlayback()
        {
            PlaybackRequest current =
                searcher.GetRequest();

            PlaybackRequest request =
                new PlaybackRequest(
                    true,
                    1,
                    true,
                    true,
                    BufferSettings.GetMaxBufferedFrames(),
                    current.StartTime,
                    false,
                    false,
                    false,
                    SearchTypes.Nearest,
                    Guid.Empty);

            StopStream();

            bool needsRestart =
                searcher.NeedsRestart(request, true);

            searcher.SetRequest(request, true);


            if (needsRestart)
            {
                RestartReader();
            }
        }

        /// <summary>
        /// Reads the request from the searcher, so callers must call SetRequest before this method.
        /// If a check below throws, the reader stays stopped with a freshly created stream, and the
        /// exception reaches the caller.
        /// </summary>
        private void RestartReader()
        {
            PlaybackRequest request =
                searcher.GetRequest();

            archiveReader.Stop();


            FrameStream stream =
                RecreateStream(request.MaxBufferedFrames);


            // A one-frame request must not load sound and must have a start time; these checks run
            // after the stream has already been replaced.
            if (request.OneVideoFrameOnly &&
                request.LoadSound)
            {
                throw new ArgumentException("LoadSound");
            }

            if (request.OneVideoFrameOnly &&
                request.StartTime == null)
            {
                throw new ArgumentException("StartTime");
            }


            // The copy is disposed as soon as Start returns.
            using (FrameSearchResult lastPictureCopy = lastPicture.GetObjectCopy())
            {
                archiveReader.Start(
                    request,
                    stream,
                    lastPictureCopy);
            }
        }

        /// <summary>
        /// Passes the reader's fragment results on unchanged, with the id that the reader supplied.
        /// </summary>
        private void OnFragmentsFound(Guid id, DateTime fromTime, DateTime toTime, List<VideoFragment> fragments)
        {
            fragmentsFound?.Invoke(id, fromTime, toTime, fragments);
        }

        /// <summary>
        /// Runs on a thread-pool thread and takes playbackLock, so a resume cannot overlap a
        /// playback command.
        /// </summary>
        private void ResumeTask()
        {
            lock (playbackLock)
            {
                ResumePlayback();
            }
        }
    }
}
