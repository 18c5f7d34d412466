using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A channel as the server serves it live: it takes the frames and events of the channel's
    /// device service (CameraService) and hands them to the queues attached to it. Frames are
    /// numbered per stream, chained to the frame they depend on, and each attached frame queue gets
    /// its own reference to every frame of its stream. Events of the device and of the event
    /// receiver reach every attached event queue while events are processed.
    /// </summary>
    public class RealTimeCameraChannel : IRawFramesProvider
    {
        /// <summary>
        /// The numbering of one stream's frames: a sequence per reception, the last frame's id and
        /// how many frames lie since the last key frame.
        /// </summary>
        private sealed class StreamSequence
        {
            public Guid SeqId;
            public long NumInSeq;
            public FrameId? LastFrameId;
            public int FramesSinceKeyFrame;
        }

        private readonly object _sync = new object();
        private readonly bool _isPlayback;

        private readonly Dictionary<ChannelStreamTypes, Dictionary<Guid, IQueueWriter<FrameRef>>> _frameQueues =
            new Dictionary<ChannelStreamTypes, Dictionary<Guid, IQueueWriter<FrameRef>>>();

        private readonly Dictionary<Guid, IQueueWriter<CoreEvent>> _eventQueues = new Dictionary<Guid, IQueueWriter<CoreEvent>>();

        private readonly Dictionary<ChannelStreamTypes, StreamSequence> _receivingStreams = new Dictionary<ChannelStreamTypes, StreamSequence>();

        private ICameraServiceProvider _cameraService;
        private bool _eventsProcessing;

        /// <summary>
        /// A playback channel (one that plays a device's own archive) starts a new frame sequence
        /// on every start of reception, because playback jumps in time; a live channel keeps one
        /// sequence per stream for its lifetime.
        /// </summary>
        public RealTimeCameraChannel(bool isPlayback)
        {
            _isPlayback = isPlayback;
        }

        public Guid ChannelId { get; set; }

        public SecChannel ChDef { get; set; }

        public EventReceiver EventReceiver { get; set; }

        /// <summary>
        /// Runs the commands sent to this channel.
        /// </summary>
        public CommandProcessor CommandProcessor { get; } = new CommandProcessor();

        /// <summary>
        /// Records this channel's archive; the channel's archive commands act on it.
        /// </summary>
        public IChannelArchiveController ArchiveConroller { get; set; }

        public ICameraServiceProvider CameraService
        {
            get { return _cameraService; }
            set
            {
                lock (_sync)
                {
                    if (_cameraService != null)
                    {
                        _cameraService.NewRawFrame -= OnNewRawFrame;
                        if (_eventsProcessing)
                            _cameraService.NewRawEvent -= OnNewRawEvent;
                    }
                    _cameraService = value;
                    if (_cameraService != null)
                    {
                        _cameraService.NewRawFrame += OnNewRawFrame;
                        if (_eventsProcessing)
                            _cameraService.NewRawEvent += OnNewRawEvent;
                    }
                }
            }
        }

        public void StartEventsProcessing()
        {
            lock (_sync)
            {
                if (_eventsProcessing)
                    return;
                _eventsProcessing = true;
                if (EventReceiver != null)
                {
                    EventReceiver.NewEvent += OnChannelEvent;
                    EventReceiver.Start();
                }
                if (_cameraService != null)
                    _cameraService.NewRawEvent += OnNewRawEvent;
            }
        }

        public void StopEventsProcessing()
        {
            lock (_sync)
            {
                if (!_eventsProcessing)
                    return;
                _eventsProcessing = false;
                if (_cameraService != null)
                    _cameraService.NewRawEvent -= OnNewRawEvent;
                if (EventReceiver != null)
                {
                    EventReceiver.Stop();
                    EventReceiver.NewEvent -= OnChannelEvent;
                }
            }
        }

        /// <summary>
        /// Attaching again under the same subscription id replaces the earlier queue.
        /// </summary>
        public void AttachEventQueue(Guid subscrId, IQueueWriter<CoreEvent> queue)
        {
            lock (_eventQueues)
            {
                _eventQueues[subscrId] = queue;
            }
        }

        public void DetachEventQueue(Guid subscrId)
        {
            lock (_eventQueues)
            {
                _eventQueues.Remove(subscrId);
            }
        }

        /// <summary>
        /// Attaching again under the same subscription id replaces the earlier queue.
        /// </summary>
        public void AttachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId, IQueueWriter<FrameRef> queue)
        {
            lock (_frameQueues)
            {
                Dictionary<Guid, IQueueWriter<FrameRef>> queues;
                if (!_frameQueues.TryGetValue(channelStreamType, out queues))
                {
                    queues = new Dictionary<Guid, IQueueWriter<FrameRef>>();
                    _frameQueues.Add(channelStreamType, queues);
                }
                queues[subscrId] = queue;
            }
        }

        public void DetachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId)
        {
            lock (_frameQueues)
            {
                Dictionary<Guid, IQueueWriter<FrameRef>> queues;
                if (_frameQueues.TryGetValue(channelStreamType, out queues))
                    queues.Remove(subscrId);
            }
        }

        /// <summary>
        /// Starts the stream on the device service; a stream already received is left as it is.
        /// The first frame after a start must be a key frame: until one comes, dependent frames are
        /// dropped.
        /// </summary>
        public void StartReceivingFrames(ChannelStreamTypes channelStreamType)
        {
            ICameraServiceProvider cameraService;
            lock (_sync)
            {
                if (_receivingStreams.ContainsKey(channelStreamType))
                    return;
                StreamSequence sequence;
                if (_isPlayback || !_liveSequences.TryGetValue(channelStreamType, out sequence))
                {
                    sequence = new StreamSequence { SeqId = Guid.NewGuid() };
                    _liveSequences[channelStreamType] = sequence;
                }
                sequence.LastFrameId = null;
                sequence.FramesSinceKeyFrame = 0;
                _receivingStreams.Add(channelStreamType, sequence);
                cameraService = _cameraService;
            }
            if (cameraService != null)
                cameraService.StartStream(channelStreamType);
        }

        public void StopReceivingFrames(ChannelStreamTypes channelStreamType)
        {
            ICameraServiceProvider cameraService;
            lock (_sync)
            {
                if (!_receivingStreams.Remove(channelStreamType))
                    return;
                cameraService = _cameraService;
            }
            if (cameraService != null)
                cameraService.StopStream(channelStreamType);
        }

        private readonly Dictionary<ChannelStreamTypes, StreamSequence> _liveSequences = new Dictionary<ChannelStreamTypes, StreamSequence>();

        /// <summary>
        /// The device service hands over the frame's data; the channel's own reference is given back
        /// once every attached queue has taken a copy.
        /// </summary>
        private void OnNewRawFrame(object sender, NewRawFrameEventArgs e)
        {
            if (e == null || e.Frame == null)
                return;
            var wrapper = RawFrameWrapper.CreateFromRawFrame(e.Frame);
            using (var frameRef = new FrameRef(wrapper, ChannelId))
            {
                lock (_sync)
                {
                    StreamSequence sequence;
                    if (!_receivingStreams.TryGetValue(e.StreamType, out sequence))
                        return;
                    if (!Number(wrapper, sequence))
                        return;
                }
                List<IQueueWriter<FrameRef>> queues;
                lock (_frameQueues)
                {
                    Dictionary<Guid, IQueueWriter<FrameRef>> streamQueues;
                    if (!_frameQueues.TryGetValue(e.StreamType, out streamQueues) || streamQueues.Count == 0)
                        return;
                    queues = new List<IQueueWriter<FrameRef>>(streamQueues.Values);
                }
                foreach (var queue in queues)
                {
                    if (!queue.IsDisposed)
                        queue.Enqueue(frameRef.GetCopy());
                }
            }
        }

        /// <summary>
        /// Gives the frame the next id of its stream and chains a dependent frame to the one before
        /// it; false for a dependent frame that has nothing to depend on.
        /// </summary>
        private static bool Number(RawFrameWrapper wrapper, StreamSequence sequence)
        {
            bool dependent = wrapper.IsDependentFrame();
            if (dependent && !sequence.LastFrameId.HasValue)
                return false;
            wrapper.Id.SeqId = sequence.SeqId;
            wrapper.Id.NumInSeq = ++sequence.NumInSeq;
            if (dependent)
            {
                wrapper.PrevFrameId = sequence.LastFrameId;
                sequence.FramesSinceKeyFrame++;
                wrapper.DependenciesCount = sequence.FramesSinceKeyFrame;
            }
            else if (wrapper.IsVideoFrame())
            {
                sequence.FramesSinceKeyFrame = 0;
            }
            if (wrapper.IsVideoFrame())
                sequence.LastFrameId = wrapper.Id;
            return true;
        }

        /// <summary>
        /// A device event goes out through the event receiver as an event of this channel, so it
        /// reaches the queues like the events generated on the server.
        /// </summary>
        private void OnNewRawEvent(object sender, NewEventEventArgs e)
        {
            var rawEvent = e == null ? null : e.Event as RawEvent;
            var receiver = EventReceiver;
            if (rawEvent == null || receiver == null)
                return;
            var coreEvent = CoreEvent.CreateChannelEvent(ChannelId, rawEvent,
                SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);
            receiver.FireEvent(new NewChannelEventEventArgs(coreEvent, Guid.Empty));
        }

        private void OnChannelEvent(object sender, NewChannelEventEventArgs e)
        {
            if (e == null || e.ChEvent == null)
                return;
            List<IQueueWriter<CoreEvent>> queues;
            lock (_eventQueues)
            {
                queues = new List<IQueueWriter<CoreEvent>>(_eventQueues.Values);
            }
            foreach (var queue in queues)
            {
                if (!queue.IsDisposed)
                    queue.Enqueue(e.ChEvent);
            }
        }
    }
}
