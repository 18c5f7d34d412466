using System;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Живое видео канала клиенту (ProxyRequest, as VideoReceiver sends it): a frame queue of this
    /// request is attached to the channel's main stream, the stream is started, and each frame the
    /// channel hands over is written to the client as the reply's splitter splits a FrameRef (the
    /// frame's header, then its bytes) until the client goes away. The channel's devices give only
    /// the main video stream, so a request for another stream, or for a channel this server does not
    /// have, ends with nothing sent.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class LiveProxyRequestProcessor : StreamedRequestProcessor<ProxyRequest, FrameRef>
    {
        private readonly Guid _subscriptionId = Guid.NewGuid();
        private RealTimeCameraChannel _channel;

        public override string ToString()
        {
            return "LiveProxyRequestProcessor";
        }

        protected override bool _WorkDone
        {
            get { return _channel == null; }
        }

        protected override void _Initialize(ProxyRequest request)
        {
            var queue = new DataQueue<FrameRef>(100);
            queueReader = queue;
            if (!request.IsVideo || request.StreamType != StreamTypes.Main)
                return;
            _channel = VideoServerFacade.GetServerRealTimeCameraChannel(request.ChannelId);
            if (_channel == null)
                return;
            _channel.AttachFrameQueue(ChannelStreamTypes.MainStream, _subscriptionId, queue);
            _channel.StartReceivingFrames(ChannelStreamTypes.MainStream);
        }

        protected override void _PrepareDataForSending(ProxyRequest request)
        {
        }

        protected override void _Release()
        {
            if (_channel != null)
                _channel.DetachFrameQueue(ChannelStreamTypes.MainStream, _subscriptionId);
        }
    }
}
