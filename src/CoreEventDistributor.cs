using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The server's one ICoreEventDistributor. Events of a live channel whose events are processed go
/// into the channel (its ServerEventReceiver), so they reach every queue attached to it; the
/// RealTimeEventDistributor listens to the channels and hands their events on to EventDistributed.
/// Server-wide events, and events of channels that are not live, go straight to EventDistributed.
/// ServerCore hands it the server's channels (ListenChannels) once the ServerHost exists.
/// </summary>
public sealed class CoreEventDistributor : ICoreEventDistributor, IDisposable
{
    private IRtChannelsProvider _channels;
    private RealTimeEventDistributor _channelListener;

    public event Action<CoreEvent> EventDistributed;

    public CoreEventDistributor()
    {
        LogHost.ApplicationLogger.LogInfo("Event distributor created.");
    }

    /// <summary>
    /// Listens to every channel the provider has now and adds later, with no event filter.
    /// </summary>
    public void ListenChannels(IRtChannelsProvider channels)
    {
        _channels = channels;
        _channelListener = new RealTimeEventDistributor(channels, false);
        _channelListener.EventReceived += OnChannelEvent;
        channels.RtChannelAdded += _channelListener.SubscribeById;
        channels.RtChannelRemoving += _channelListener.ReleaseById;
        foreach (RealTimeCameraChannel channel in channels.GetAllRealTimeCameraChannels())
            _channelListener.SubscribeById(channel.ChannelId);
    }

    public void DistributeCoreEvent(CoreEvent coreEvent)
    {
        var channel = _channels == null ? null : _channels.GetRealTimeCameraChannel(coreEvent.ChannelId);
        var receiver = channel == null ? null : channel.EventReceiver as ServerEventReceiver;
        if (receiver != null)
            receiver.GenerateEvent(coreEvent);
        else
            EventDistributed?.Invoke(coreEvent);
    }

    public void DistributeCoreEvent(RawEvent rawEvent, SystemInitiatorTypes initiatorType, EventCategories eventCategory = default(EventCategories))
    {
        DistributeCoreEvent(CoreEvent.CreateSystemEvent(rawEvent, SystemInitiatorFactory.GetInitiator(initiatorType), eventCategory));
    }

    /// <summary>
    /// The channel listener passes the channel, its state, the raw event and its category on.
    /// </summary>
    private void OnChannelEvent(object sender, ChannelEventArgs e)
    {
        var coreEvent = CoreEvent.CreateChannelEvent(e.ChannelId, e.RawEvent,
            SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), e.EventCategory);
        coreEvent.ChannelState = e.ChannelState;
        EventDistributed?.Invoke(coreEvent);
    }

    public void Dispose()
    {
        if (_channelListener != null)
            _channelListener.Dispose();
    }
}
