/*
 * Manages the sub-streams of one camera connection, keyed by channel type. Each stream is run by a
 * SubStreamChannelBase that is created through reflection from the type registered in
 * StreamClasses. One runner can be registered under several channel types, so StartStream reuses a
 * matching runner that is already running, and StopStream stops a runner only when no other key
 * still refers to it. Frames and events raised by runners pass through SubStreamNewRawFrame and
 * SubStreamNewRawEvent, which tag them with the channel types they belong to before raising them
 * again on this provider. StreamClasses must be filled before StartStream, or requests are
 * ignored.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.Network;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;

public abstract partial class StreamProviderBase : ICameraServiceProvider
{
    public event NewRawFrameEventHandler NewRawFrame;
    public event NewRawEventHandler NewRawEvent;

    protected AuthInfo Auth
    {
        // Read only in StartStream, so a new value reaches streams started afterwards, not runners
        // already running.
        get { return _auth; }
        set { _auth = value; }
    }

    private readonly IServerForChannelResolver _serverForChannelResolver;
    private readonly ConnectionParameters _conParams;
    private readonly SubStreamParameters[] _subParams;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Holds one entry per channel type and is never missing a key. A null value means the stream
    /// is inactive, and several keys may hold the same runner instance.
    /// </summary>
    private readonly Dictionary<ChannelStreamTypes, SubStreamChannelBase> _subStreams = new Dictionary<ChannelStreamTypes, SubStreamChannelBase>();
    /// <summary>
    /// Maps each channel type to the runner class to instantiate; a null type means that channel
    /// cannot be started.
    /// </summary>
    public Dictionary<ChannelStreamTypes, Type> StreamClasses = new Dictionary<ChannelStreamTypes, Type>();
    private AuthInfo _auth;
    private ArchiveFragmentsController _archiveController;

    protected StreamProviderBase(IServerForChannelResolver serverForChannelResolver, ConnectionParameters conParams, SubStreamParameters[] subParams)
    {
        _serverForChannelResolver = serverForChannelResolver;
        _conParams = conParams;
        _subParams = subParams;
        // Pre-adds every enum value with a null entry, so indexer lookups elsewhere never hit a
        // missing key.
        foreach (ChannelStreamTypes playablesStream in Enum.GetValues(typeof(ChannelStreamTypes)))
        {
            _subStreams.Add(playablesStream, null);
            StreamClasses.Add(playablesStream, null);
        }
    }

    public void SendSound(RawSoundFrame frame)
    {
        lock (_syncRoot)
        {
            // Starts the audio-out runner on first use; if no class is registered, the entry stays
            // null and the frame is dropped.
            StartStream(ChannelStreamTypes.AudioOut);
            if (_subStreams[ChannelStreamTypes.AudioOut] != null)
            {
                _subStreams[ChannelStreamTypes.AudioOut].HandleSoundFrame(frame);
            }
        }
    }

    public IDeviceArchiveController GetDeviceArchiveController()
    {
        // The server is resolved and its URLs built on every call, but only the first call's
        // result is used to build the cached controller.
        SecServer server = _serverForChannelResolver.FindServerByChannel(_conParams.Id);

        NetworkProtocol protocol = _ENC8Itq5yl5UOpNDBLOI8ARtUxk._K7XyxSbeTLV5zhMflIiRAxcaw2e();
        Gardalor.ClientServer.ServerUrls serverUrls = server.GetServerUrls(protocol);
        return _archiveController ?? (_archiveController = new ArchiveFragmentsController(serverUrls, _conParams));
    }

    private void RaiseNewRawFrame(ChannelStreamTypes streamType, RawFrame frame)
    {
        // Copying to a local keeps a handler that unsubscribes between the check and the call from
        // causing a null invoke.
        NewRawFrameEventHandler newRawFrame = NewRawFrame;
        if (newRawFrame != null)
        {
            newRawFrame(this, new NewRawFrameEventArgs(streamType, frame));
        }

    }

    public void OnNewRaw(object eventData)
    {
        NewRawEventHandler newRawEvent = NewRawEvent;
        if (newRawEvent != null)
        {
            newRawEvent(this, new NewEventEventArgs(eventData));
        }
    }

    #region Streams

    public bool IsStreamActive(ChannelStreamTypes streamType)
    {
        lock (_syncRoot)
        {
            // Also true when this key only shares a runner started for another channel type.
            return _subStreams[streamType] != null;
        }
    }

    public void StartStream(ChannelStreamTypes channelStreamType)
    {
        lock (_syncRoot)
        {
            if (_subStreams[channelStreamType] != null)
            {
                return;
            }
            Type runnerType = StreamClasses[channelStreamType];
            if (runnerType == null)
            {
                return;
            }

            // Runners for non-sound, non-video channels are shared by class alone. Sound and video
            // runners are shared only when both the class and the StreamTypes value from
            // ToStreamType match.
            if (!(channelStreamType.IsSound() || channelStreamType.IsVideo()))
            {
                //Проверяем, нет ли уже запущенного потока
                KeyValuePair<ChannelStreamTypes, SubStreamChannelBase> runner = _subStreams.FirstOrDefault(a => a.Value != null && StreamClasses[a.Key] == runnerType);

                SubStreamChannelBase runnerEx = runner.Value;
                if (runnerEx != null)
                {
                    // The same instance is stored under a second key; StopStream relies on this to
                    // avoid stopping it while another key still uses it.
                    _subStreams[channelStreamType] = runnerEx;
                    return;
                }
            }
            else
            {
                StreamTypes streamType = channelStreamType.ToStreamType();

                //Проверяем, нет ли уже запущенного потока

                KeyValuePair<ChannelStreamTypes, SubStreamChannelBase> runner = _subStreams.FirstOrDefault(a => a.Value != null && streamType == a.Key.ToStreamType() && StreamClasses[a.Key] == runnerType);

                SubStreamChannelBase runnerEx = runner.Value;
                if (runnerEx != null)
                {
                    _subStreams[channelStreamType] = runnerEx;
                    return;
                }
            }

            SubStreamChannelBase subStream;
            // Video streams take play parameters from the archive controller, which is created
            // here through GetDeviceArchiveController if it does not exist yet.
            if ((channelStreamType & (ChannelStreamTypes.VideoMain | ChannelStreamTypes.VideoSub)) != 0)
            {
                if (_archiveController == null)
                {
                    GetDeviceArchiveController();
                }
                subStream = (SubStreamChannelBase)Activator.CreateInstance(runnerType, _conParams, _archiveController.GetPlayParameters());
            }
            else if (runnerType.GetConstructors().Any(x => x.GetParameters().Any(y => y.ParameterType == typeof(SubStreamParameters[]))))
            {
                subStream = (SubStreamChannelBase)Activator.CreateInstance(runnerType, _conParams, _subParams);
            }
            else
            {
                SubStreamParameters param = _subParams.FirstOrDefault(x => x.StreamType == channelStreamType.ToStreamType());
                if (param == null)
                {
                    throw new ArgumentNullException("subStreamParams", string.Format("For flow {0} Not specified substreamparams", channelStreamType));
                }
                subStream = (SubStreamChannelBase)Activator.CreateInstance(runnerType, _conParams, param);
            }

            // Runs before Auth is set and before Start, so derived classes can configure the fresh
            // runner.
            OnStreamCreated(subStream);
            if (Auth != null)
            {
                subStream.Auth = Auth;
            }
            // Registered and subscribed before Start, so frames raised as soon as the runner
            // starts pass the null check in SubStreamNewRawFrame.
            _subStreams[channelStreamType] = subStream;
            
            subStream.NewRawFrame += SubStreamNewRawFrame;
            subStream.NewRawEvent += SubStreamNewRawEvent;

            subStream.Start();
        }
    }

    protected virtual void OnStreamCreated(SubStreamChannelBase subStream)
    {
    }

    private void SubStreamNewRawFrame(object sender, NewRawFrameEventArgs e)
    {
        // A proxy sound source can serve several sound channel types, so the frame is raised once
        // for each key that holds this sender.
        if (sender is ProxyLiveFrameSource && e.StreamType.IsSound())
        {
            //Ищем все потоки с этим представлением
            List<ChannelStreamTypes> channelTypes = new List<ChannelStreamTypes>();

            // Keys are gathered under the lock and the event is raised after releasing it, so
            // subscriber code never runs while _syncRoot is held.
            lock (_syncRoot)
            {
                foreach (KeyValuePair<ChannelStreamTypes, SubStreamChannelBase> pair in _subStreams.Where(a => a.Key.IsSound() && sender == a.Value))
                {
                    channelTypes.Add(pair.Key);
                }
            }
            foreach (ChannelStreamTypes channelType in channelTypes)
            {
                RaiseNewRawFrame(channelType, e.Frame);
            }
        }
        else
        {
            // Frames arriving after StopStream cleared this channel's entry are dropped.
            if (_subStreams[e.StreamType] != null)
            {
                RaiseNewRawFrame(e.StreamType, e.Frame);
            }
        }
    }

    private void SubStreamNewRawEvent(object sender, NewEventEventArgs e)
    {
        if (e.Event is DeviceNoDataConnectionEvent)
        {
            // ORs together every channel type registered to the sender. For example, a runner held
            // under both VideoMain and VideoSub yields VideoMain | VideoSub. The event object is
            // changed in place before being passed on.
            ChannelStreamTypes causedTypesMask = 0;
            foreach (ChannelStreamTypes streamType in Enum.GetValues(typeof(ChannelStreamTypes)))
            {
                if (_subStreams[streamType] == sender)
                {
                    causedTypesMask |= streamType;
                }
            }
            ((DeviceNoDataConnectionEvent)e.Event).StreamTypesMask = causedTypesMask;
        }
        OnNewRaw(e.Event);
    }

    public void StopStream(ChannelStreamTypes channelStreamType)
    {
        lock (_syncRoot)
        {
            if (_subStreams[channelStreamType] == null)
            {
                return;
            }
            // Looks for any other key still holding the same runner instance.
            bool containsAnotherStream = false;
            foreach (ChannelStreamTypes _newStreamType in Enum.GetValues(typeof(ChannelStreamTypes)))
            {
                if (_newStreamType != channelStreamType && _subStreams[_newStreamType] != null && _subStreams[_newStreamType] == _subStreams[channelStreamType])
                {
                    containsAnotherStream = true;
                    break;
                }
            }
            if (!containsAnotherStream)
            {
                _subStreams[channelStreamType].Stop();
            }
            // The key is cleared even when the runner keeps running for other keys.
            _subStreams[channelStreamType] = null;
        }
    }

    public void Release()
    {
        // Stops each registered runner and leaves every key null, so a later StartStream creates
        // new runners. StreamClasses and the cached archive controller are kept.
        foreach (ChannelStreamTypes channelStreamType in Enum.GetValues(typeof(ChannelStreamTypes)))
        {
            if (_subStreams[channelStreamType] != null)
            {
                _subStreams[channelStreamType].Stop();
            }
            _subStreams[channelStreamType] = null;
        }
    }

    #endregion
}
