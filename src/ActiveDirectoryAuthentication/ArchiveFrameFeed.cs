/*
 * Turns exact-time archive searches on one channel into three notifications: a frame arrived, no
 * frame arrived, or the recording ended. The constructor builds a DvrSearchProvider and routes its
 * results to OnSearchResult. SeekTo asks that provider for the frame nearest a time, and
 * StopPlayback halts it. OnSearchResult sorts each response into one of the three outcomes and
 * fires the matching handler list. Each list is held in a delegate field that is changed through a
 * lock-free compare-and-swap loop, so add and remove calls on different threads cannot overwrite
 * each other's registrations.
 */
using System;
using System.Threading;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace ActiveDirectoryAuthentication
{
    public class ArchiveFrameFeed : ArchiveFeedBase
    {
        #region Private fields

        /// <summary>
        /// Fired when a search response is null, or when it carries no frame and does not report an
        /// error.
        /// </summary>
        private Action noFrameReceivedHandler;

        /// <summary>
        /// Fired when a response carries no frame and WasError is true.
        /// </summary>
        private Action endOfRecordingHandler;

        /// <summary>
        /// Receives the frame wrapper of each response that has a FrameRef.
        /// </summary>
        private Action<RawFrameWrapper> frameReceivedHandler;

        /// <summary>
        /// Created and wired in the constructor, so every result reaches OnSearchResult.
        /// </summary>
        private readonly DvrSearchProvider searchProvider;

        #endregion

        #region Public methods

        public void AddNoFrameReceivedHandler(Action value)
        {
            // Compare-and-swap loop. The new combined delegate is stored only if the field still
            // holds the snapshot taken; if another thread changed it first, CompareExchange
            // returns that newer value and the loop retries on top of it. Combine with a null
            // snapshot simply yields value.
            Action current = noFrameReceivedHandler;
            Action seen;
            do
            {
                seen = current;
                Action combined = (Action)Delegate.Combine(seen, value);
                current = Interlocked.CompareExchange(ref noFrameReceivedHandler, combined, seen);
            }
            while ((object)current != seen);
        }

        public void RemoveNoFrameReceivedHandler(Action value)
        {
            Action current = noFrameReceivedHandler;
            Action seen;
            do
            {
                seen = current;
                // Remove takes out the last occurrence of value. If value is not registered, the
                // list comes back unchanged; if it was the only handler, the result is null.
                Action remaining = (Action)Delegate.Remove(seen, value);
                current = Interlocked.CompareExchange(ref noFrameReceivedHandler, remaining, seen);
            }
            while ((object)current != seen);
        }

        /// <summary>
        /// Same compare-and-swap scheme as AddNoFrameReceivedHandler, applied to the
        /// end-of-recording list.
        /// </summary>
        public void AddEndOfRecordingHandler(Action value)
        {
            Action current = endOfRecordingHandler;
            Action seen;
            do
            {
                seen = current;
                Action combined = (Action)Delegate.Combine(seen, value);
                current = Interlocked.CompareExchange(ref endOfRecordingHandler, combined, seen);
            }
            while ((object)current != seen);
        }

        public void RemoveEndOfRecordingHandler(Action value)
        {
            Action current = endOfRecordingHandler;
            Action seen;
            do
            {
                seen = current;
                Action remaining = (Action)Delegate.Remove(seen, value);
                current = Interlocked.CompareExchange(ref endOfRecordingHandler, remaining, seen);
            }
            while ((object)current != seen);
        }

        /// <summary>
        /// Same compare-and-swap scheme, for frame handlers that take the frame wrapper.
        /// </summary>
        public void AddFrameReceivedHandler(Action<RawFrameWrapper> value)
        {
            Action<RawFrameWrapper> current = frameReceivedHandler;
            Action<RawFrameWrapper> seen;
            do
            {
                seen = current;
                Action<RawFrameWrapper> combined = (Action<RawFrameWrapper>)Delegate.Combine(seen, value);
                current = Interlocked.CompareExchange(ref frameReceivedHandler, combined, seen);
            }
            while ((object)current != seen);
        }

        public void RemoveFrameReceivedHandler(Action<RawFrameWrapper> value)
        {
            Action<RawFrameWrapper> current = frameReceivedHandler;
            Action<RawFrameWrapper> seen;
            do
            {
                seen = current;
                Action<RawFrameWrapper> remaining = (Action<RawFrameWrapper>)Delegate.Remove(seen, value);
                current = Interlocked.CompareExchange(ref frameReceivedHandler, remaining, seen);
            }
            while ((object)current != seen);
        }

        public double GetRequestTimeoutSec()
        {
            // 0.05 seconds, that is 50 ms.
            return 0.05;
        }

        public double GetSearchWindowMs()
        {
            // 60000 ms times 10 = 600000 ms, ten minutes.
            return 60000.0 * 10.0;
        }

        public ArchiveFrameFeed(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader configProvider, SecChannel channel)
        {
            this.searchProvider = new DvrSearchProvider(serverForChannelResolver, configProvider, channel, DvrSearchMode.ExactTime);
            searchProvider.SetResultHandler(OnSearchResult);
        }

        public void SeekTo(DateTime dateTime)
        {
            // Requests the nearest frame to dateTime at the highest priority, as a query-kind
            // search; results arrive later through OnSearchResult, not as a return value.
            searchProvider.Search(true, SearchPriority.Highest, false, false,
                SearchKind.Query, dateTime, false, false, false, SearchTypes.Nearest);
        }

        public void StopPlayback()
        {
            searchProvider.Stop();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Обработчик ответа на запрос
        /// </summary>
        private void OnSearchResult(Guid requestId, FrameSearchResult response)
        {
            // A missing response is treated the same as "no frame".
            if (response == null)
            {
                RaiseNoFrameReceived();
                return;
            }

            if (response.FrameRef == null)
            {
                // With no frame, only a true WasError counts as end of recording; any other value
                // falls through to "no frame".
                if (response.WasError == true)
                {
                    this.RaiseEndOfRecording();

                    return;
                }

                this.RaiseNoFrameReceived();

                return;
            }

            this.RaiseFrameReceived(response.FrameRef.FrameWrapper);
        }

        /// <summary>
        /// Конец записи
        /// </summary>
        private void RaiseEndOfRecording()
        {
            // Copying the field to a local first means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            Action endOfRecording = endOfRecordingHandler;
            if (endOfRecording != null) endOfRecording();
        }

        /// <summary>
        /// Кадр не получен
        /// </summary>
        private void RaiseNoFrameReceived()
        {
            Action noFrameReceived = noFrameReceivedHandler;
            if (noFrameReceived != null) noFrameReceived();
        }

        private void RaiseFrameReceived(RawFrameWrapper frameWrapper)
        {
            // Same local copy as in RaiseEndOfRecording, for the same reason.
            Action<RawFrameWrapper> frameReceived = frameReceivedHandler;
            if (frameReceived != null) frameReceived(frameWrapper);
        }

        #endregion
    }
}
