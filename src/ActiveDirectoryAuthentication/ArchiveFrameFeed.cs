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

        private Action noFrameReceivedHandler;

        private Action endOfRecordingHandler;

        private Action<RawFrameWrapper> frameReceivedHandler;

        private readonly DvrSearchProvider searchProvider;

        #endregion

        #region Public methods

        public void AddNoFrameReceivedHandler(Action value)
        {
            Action action = noFrameReceivedHandler;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)Delegate.Combine(action2, value);
                action = Interlocked.CompareExchange(ref noFrameReceivedHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public void RemoveNoFrameReceivedHandler(Action value)
        {
            Action action = noFrameReceivedHandler;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)Delegate.Remove(action2, value);
                action = Interlocked.CompareExchange(ref noFrameReceivedHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public void AddEndOfRecordingHandler(Action value)
        {
            Action action = endOfRecordingHandler;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)Delegate.Combine(action2, value);
                action = Interlocked.CompareExchange(ref endOfRecordingHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public void RemoveEndOfRecordingHandler(Action value)
        {
            Action action = endOfRecordingHandler;
            Action action2;
            do
            {
                action2 = action;
                Action value2 = (Action)Delegate.Remove(action2, value);
                action = Interlocked.CompareExchange(ref endOfRecordingHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public void AddFrameReceivedHandler(Action<RawFrameWrapper> value)
        {
            Action<RawFrameWrapper> action = frameReceivedHandler;
            Action<RawFrameWrapper> action2;
            do
            {
                action2 = action;
                Action<RawFrameWrapper> value2 = (Action<RawFrameWrapper>)Delegate.Combine(action2, value);
                action = Interlocked.CompareExchange(ref frameReceivedHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public void RemoveFrameReceivedHandler(Action<RawFrameWrapper> value)
        {
            Action<RawFrameWrapper> action = frameReceivedHandler;
            Action<RawFrameWrapper> action2;
            do
            {
                action2 = action;
                Action<RawFrameWrapper> value2 = (Action<RawFrameWrapper>)Delegate.Remove(action2, value);
                action = Interlocked.CompareExchange(ref frameReceivedHandler, value2, action2);
            }
            while ((object)action != action2);
        }

        public double GetRequestTimeoutSec()
        {
            return 0.05;
        }

        public double GetSearchWindowMs()
        {
            return 60000.0 * 10.0;
        }

        public ArchiveFrameFeed(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader configProvider, SecChannel channel)
        {
            this.searchProvider = new DvrSearchProvider(serverForChannelResolver, configProvider, channel, DvrSearchMode.ExactTime);
            searchProvider.SetResultHandler(OnSearchResult);
        }

        public void SeekTo(DateTime dateTime)
        {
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
            if (response == null)
            {
                RaiseNoFrameReceived();
                return;
            }

            if (response.FrameRef == null)
            {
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
            Action<RawFrameWrapper> frameReceived = frameReceivedHandler;
            if (frameReceived != null) frameReceived(frameWrapper);
        }

        #endregion
    }
}
