/*
 * Wraps a ChannelFrameSource as an IFrameSource by turning its frame callback into three events. A
 * frame with payload raises NewFrame, an empty frame whose flag is true raises FrameFailed, and
 * null or other empty frames raise NoFrameReceived. PlayFrom starts forward playback at a given
 * time. Each raiser copies its event to a local before invoking, so a handler removed meanwhile
 * does not cause a null call.
 */
using System;
using Gardalor.Config.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Common.NewArchive;
using Common.Records.Video.ArchiveFramesProvider;
using Common.Types;

namespace Common.Records.Video.ExternalArchiveProvider
{
    public partial class LiveFrameSource : IFrameSource
    {
        public event Action<RawFrameWrapper> NewFrame;

        public event Action NoFrameReceived;

        public event Action FrameFailed;

        public double SeekTolerance
        {
            get { return 0.050d; }
        }

        public double FrameTimeoutMs
        {
            // 10000 × 60 = 600000 milliseconds.
            get { return 10000d * 60; }
        }

        public LiveFrameSource(IServerForChannelResolver serverForChannelResolver, Gardalor.Config.IMultiServerConfigReader multiServerConfigReader, Gardalor.Config.SecChannel secChannel)
        {
            channelFrameSource = new ChannelFrameSource(serverForChannelResolver, multiServerConfigReader, secChannel, DvrSearchMode.ReceiveAndMoveToTime);
            channelFrameSource._1Rl3ZZiCOvjwyssbIa801ymmqZe(OnFrameReceived);
        }

        public void PlayFrom(DateTime startTime)
        {
            // Plays forward from startTime: not paused, no preview, no synchronization, no audio
            // or overlay, with nearest-frame search.
            channelFrameSource.Play(true, _iuxn41paGJeR50xn7xboMIUrECN._kGlA7KDVAbvJw3oEDaDbVQ7GAqpA, false, false, FrameKind._vF0jHPj8FCCg9Lq0hAOxKwmZxEB, startTime, false, false, false, SearchTypes.Nearest);
        }

        public void Start()
        {
            channelFrameSource.Stop();
        }

        private void OnFrameReceived(Guid id, ArchiveFrame frame)
        {
            if (frame == null)
            {
                RaiseNoFrameReceived();
                return;
            }

            if (frame.frame == null)
            {
                // Only a flag equal to true counts as a failure; any other value is reported as no
                // frame received.
                if (frame._K4owXs0uAj5VFsWwvtzFPATCXrC == true)
                    RaiseFrameFailed();
                else
                    RaiseNoFrameReceived();

                return;
            }

            // Only the raw frame wrapper is passed on; the rest of the archive frame is dropped.
            RiseNewFrameReady(frame.frame.FrameWrapper);
        }

        private void RaiseFrameFailed()
        {
            var ev = FrameFailed;
            if (ev != null)
                ev();
        }

        private void RaiseNoFrameReceived()
        {
            var ev = NoFrameReceived;
            if (ev != null)
                ev();
        }

        private void RiseNewFrameReady(RawFrameWrapper rawFrame)
        {
            var ev = NewFrame;
            if (ev == null) return;
            ev(rawFrame);
        }
    }
}
