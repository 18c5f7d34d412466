/*
 * Serves one camera channel by keeping a table from each ChannelStreamTypes value to a
 * ChannelStream. Streams are built on demand through reflection from the implementation types a
 * caller or derived class puts in StreamImplementations. Types that resolve to the same
 * implementation share a single instance. Frames and events raised by the streams are re-raised as
 * this provider's NewRawFrame and NewEvent. Set StreamImplementations and Credentials before
 * calling StartStream: a type with no implementation is never started, and credentials are copied
 * only when a stream is created.
 */
using System;
using Gardalor;
using Gardalor.Archive;
using Gardalor.Backup;
using Gardalor.Config.ConfigProviding.Parsec;
using Gardalor.Frames;
using Gardalor.Frames.PlayBack;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.Media.Updation;
using Gardalor.ObjectMonitoring;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Records;
using Gardalor.UserCommonInfo;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Gardalor.Config.ConfigProviding;
using log4net;

public abstract class StreamProviderBase : ICameraServiceProvider
{
    private readonly object _syncRoot;
    private readonly IServerForChannelResolver _serverForChannelResolver;
    private readonly ConnectionParameters _conParams;
    private readonly SubStreamParameters[] _subParams;
    /// <summary>
    /// Holds one key per enum value from construction onward; a null value means inactive, and
    /// several keys may point at the same instance.
    /// </summary>
    private readonly Dictionary<ChannelStreamTypes, ChannelStream> _streams;
    /// <summary>
    /// A null entry means the stream type is unsupported, so StartStream silently does nothing for
    /// it.
    /// </summary>
    public Dictionary<ChannelStreamTypes, Type> StreamImplementations;
    private AuthInfo _credentials;
    private ArchiveController _archiveController;
    /// <summary>
    /// Both GUIDs are generated once per provider and stamped on every stream it creates.
    /// </summary>
    private readonly Guid _providerGuid;
    private readonly Guid _sessionGuid;
    public event NewRawFrameEventHandler NewRawFrame;
    protected AuthInfo Credentials
    {
        get { return _credentials; }
        set { _credentials = value; }
    }

    protected StreamProviderBase(IServerForChannelResolver serverForChannelResolver, ConnectionParameters conParams, SubStreamParameters[] subParams)
    {
        _syncRoot = new object();
        _streams = new Dictionary<ChannelStreamTypes, ChannelStream>();
        StreamImplementations = new Dictionary<ChannelStreamTypes, Type>();

        _providerGuid = Guid.NewGuid();
        _sessionGuid = Guid.NewGuid();

        _serverForChannelResolver = serverForChannelResolver;

        _conParams = conParams;
        _subParams = subParams;

        // Pre-filling every defined enum value means the indexer lookups elsewhere never hit a
        // missing key.
        foreach (ChannelStreamTypes streamType in Enum.GetValues(typeof(ChannelStreamTypes)))
        {
            _streams.Add(streamType, null);
            StreamImplementations.Add(streamType, null);
        }
    }

    public void SendSound(RawSoundFrame frame)
    {
        lock (_syncRoot)
        {
            // Starts SoundOut lazily; if no implementation is registered the slot stays null and
            // the frame is dropped. The nested lock inside StartStream is fine because Monitor
            // locks are reentrant.
            StartStream(ChannelStreamTypes.SoundOut);
            if (_streams[ChannelStreamTypes.SoundOut] != null)
            {
                _streams[ChannelStreamTypes.SoundOut]._lcbXZme2DSEAibmak1lX3DbrzJo(frame);
            }
        }
    }

    public IPtzController GetPtzController()
    {
        throw new NotSupportedException();
    }

    public IDigitalOutputsController GetDigitalOutputsController()
    {
        throw new NotSupportedException();
    }

    public IDeviceArchiveController GetDeviceArchiveController()
    {
        // The server is resolved and the URL built on every call, but that URL is only used when
        // the controller is first created; later calls return the cached instance.
        var serv = _serverForChannelResolver.FindServerByChannel(_conParams.Id);
        var url = FrameKind.BuildUrl(serv.Ip, serv.Port);
        return _archiveController ?? (_archiveController = new ArchiveController(url, _conParams));
    }

    private void OnNewRawFrame(ChannelStreamTypes streamType, RawFrame frame)
    {
        // Copying the delegate to a local first stops a concurrent unsubscribe from nulling it
        // between the check and the call.
        var handler = NewRawFrame;
        if (handler != null)
        {
            handler(this, new NewRawFrameEventArgs(streamType, frame));
        }
    }

    public event NewRawEventHandler NewEvent;

    public void RaiseNewEvent(object deviceEvent)
    {
        var handler = NewEvent;
        if (handler != null)
        {
            handler(this, new NewEventEventArgs(deviceEvent));
        }
    }

    public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
    {
        throw new NotSupportedException();
    }

    public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult)
    {
        throw new NotSupportedException();
    }

    public bool IsStreamActive(ChannelStreamTypes streamType)
    {
        lock (_syncRoot)
        {
            return _streams[streamType] != null;    
        }
    }

    /// <summary>
    /// Only the VideoSp and AudioSp types map to Alternative; every other type, for example
    /// ArchiveVideo, counts as Main.
    /// </summary>
    protected StreamTypes GetStreamType(ChannelStreamTypes channelStreamType)
    {
        switch (channelStreamType)
        {
            case ChannelStreamTypes.VideoSp:
            case ChannelStreamTypes.AudioSp:
                return StreamTypes.Alternative;
            default:
                return StreamTypes.Main;
        }
    }

    /// <summary>
    /// Maps an audio type to its paired video type; any other input, including a video type itself,
    /// throws.
    /// </summary>
    protected ChannelStreamTypes GetVideoStreamType(ChannelStreamTypes channelStreamType)
    {
        switch (channelStreamType)
        {
            case ChannelStreamTypes.Audio:
                return ChannelStreamTypes.Video;
            case ChannelStreamTypes.AudioSp:
                return ChannelStreamTypes.VideoSp;
            case ChannelStreamTypes.ArchiveAudio:
                return ChannelStreamTypes.ArchiveVideo;
            default:
                throw new ArgumentOutOfRangeException("channelStreamType");
        }
    }

    public void StartStream(ChannelStreamTypes channelStreamType)
    {
        lock (_syncRoot)
        {
            // Returns at once if the stream is already active, so repeated starts are harmless.
            if (_streams[channelStreamType] != null) return;

            var uc = StreamImplementations[channelStreamType];
            if (uc == null) return;

            ChannelStream handler;

            // For types other than the four live video and audio ones, any active stream with the
            // same implementation type is reused, whether it is main or alternative. For example,
            // ArchiveAudio reuses an active ArchiveVideo that has the same implementation.
            if ((channelStreamType & (ChannelStreamTypes.Video | ChannelStreamTypes.VideoSp | ChannelStreamTypes.Audio | ChannelStreamTypes.AudioSp)) == 0)
            {
                var keyValuePair = _streams.FirstOrDefault(
                    pair =>
                        (pair.Value != null)
                        && (StreamImplementations[pair.Key] == uc));
                if (keyValuePair.Value != null)
                {
                    _streams[channelStreamType] = keyValuePair.Value;
                    return;
                }
            }
            else
            {
                // Live types share only within the same main or alternative group. Audio reuses an
                // active Video with the same implementation, but AudioSp never reuses Video.
                var streamType = GetStreamType(channelStreamType);
                var keyValuePair = _streams.FirstOrDefault(
                    pair =>
                        (pair.Value != null)
                        && (GetStreamType(pair.Key) == streamType)
                        && (StreamImplementations[pair.Key] == uc));
                if (keyValuePair.Value != null)
                {
                    _streams[channelStreamType] = keyValuePair.Value;
                    return;
                }
            }   

            // Archive streams are built as (ConnectionParameters, play parameters), so the archive
            // controller is created first if it does not exist yet.
            if ((channelStreamType & (ChannelStreamTypes.ArchiveVideo | ChannelStreamTypes.ArchiveAudio)) != 0)
            {
                if (_archiveController == null)
                {
                    GetDeviceArchiveController();
                }
                handler = (ChannelStream)Activator.CreateInstance(uc, _conParams, _archiveController.GetPlayParameters());
            }
            else if (!uc.GetConstructors().Any(ctor => ctor.GetParameters().Any(param => param.ParameterType == typeof(SubStreamParameters[]))))
            {
                // The implementation takes a single SubStreamParameters: index 0 for main streams,
                // 1 for VideoSp or AudioSp. An alternative stream therefore needs _subParams to
                // hold at least two entries, or indexing throws.
                var subStreamIndex = 0;
                if ((channelStreamType & (ChannelStreamTypes.VideoSp | ChannelStreamTypes.AudioSp)) != 0)
                {
                    subStreamIndex = 1;
                }
                handler = (ChannelStream)Activator.CreateInstance(uc, _conParams, _subParams[subStreamIndex]);
            }
            else
            {
                // Constructors that accept SubStreamParameters[] receive the whole array, leaving
                // the choice of substream to the implementation.
                handler = (ChannelStream)Activator.CreateInstance(uc, _conParams, _subParams);
            }

            // The hook runs before credentials, subscriptions and GUIDs are applied.
            OnStreamCreated(handler);

            // Credentials are copied only when set, so the stream's own default is kept otherwise.
            if (Credentials != null)
            {
                handler._0iFCANLozCH92q3OfG6SQgFkLXcA = Credentials;
            }

            // The handler is stored and wired to the provider's forwarders before
            // _xdhJhUIhZ6jDX1uBakpbBx6Kmlz is invoked, so frames or events raised during that call
            // are already routed.
            _streams[channelStreamType] = handler;
            handler._7Mx2w3LAAKFtaoOWZKSLkT1EgCn += OnStreamNewRawFrame;
            handler._bEVeh5YWVHRlmozapPYQqbrmLTL += OnStreamNewEvent;
            handler._zLy7W3dJQ1R0ZWU9pqUQducXElg = _providerGuid;
            handler._kvjFRS6QnZ7OyDslI8KR8wUBs2O = _sessionGuid;
            _streams[channelStreamType]._xdhJhUIhZ6jDX1uBakpbBx6Kmlz();
        }
    }

    protected virtual void OnStreamCreated(ChannelStream stream)
    {
        
    }

    private void OnStreamNewRawFrame(object sender, NewRawFrameEventArgs e)
    {
        // A DeviceConnection that carries audio may sit in both the Audio and AudioSp slots, so
        // each slot holding that sender gets its own NewRawFrame. Keys are collected under the
        // lock, and the events are raised outside it so subscribers never run while holding
        // _syncRoot.
        if ((sender is DeviceConnection) && ((e.StreamType & (ChannelStreamTypes.Audio | ChannelStreamTypes.AudioSp)) != 0))
        {
            var keys = new List<ChannelStreamTypes>();

            //Ищем все каналы на камере, нам нужно ретранслировать кадр во все каналы
            lock (_syncRoot)
            {
                foreach (var keyValue in _streams.Where(x => ((x.Key & (ChannelStreamTypes.Audio | ChannelStreamTypes.AudioSp)) != 0) && (sender == x.Value)))
                {
                    keys.Add(keyValue.Key);
                }
            }

            foreach(var key in keys)
            {
                OnNewRawFrame(key, e.Frame);    
            }
        }
        else
        {
            // Frames from any other sender go out only while their slot is non-null, so frames for
            // a stopped type are dropped.
            if (_streams[e.StreamType] != null)
            {
                OnNewRawFrame(e.StreamType, e.Frame);
            }
        }
    }

    private void OnStreamNewEvent(object sender, NewEventEventArgs e)
    {
        if (e.Event is DeviceNoDataConnectionEvent)
        {
            // The mask becomes the OR of every slot holding the sender. For example, one
            // connection serving Video and Audio yields Video|Audio, which lets listeners see
            // every type affected by the lost data.
            ChannelStreamTypes mask = 0;

            foreach (ChannelStreamTypes type in Enum.GetValues(typeof(ChannelStreamTypes)))
            {
                if (_streams[type] == sender)
                {
                    mask |= type;
                }
            }
            ((DeviceNoDataConnectionEvent) e.Event).StreamTypesMask = mask;
        }

        // Every event is re-raised, whether or not it was changed above.
        RaiseNewEvent(e.Event);
    }

    public void StopStream(ChannelStreamTypes channelStreamType)
    {
        lock (_syncRoot)
        {
            if (_streams[channelStreamType] == null) return;

            // A shared instance receives _pRG3hY1R1P3D7UiYiIdNoGXzWzo only when no other slot
            // still references it; this slot is cleared either way. With Video and Audio sharing,
            // stopping Audio only clears its slot, and stopping Video afterward makes the call.
            var foundOtherStreamsOnSameHandler = false;
            foreach (ChannelStreamTypes streamTypes in Enum.GetValues(typeof(ChannelStreamTypes)))
            {
                if (streamTypes == channelStreamType) continue;

                var l = _streams[streamTypes];
                if ((l != null) && (l == _streams[channelStreamType]))
                {
                    foundOtherStreamsOnSameHandler = true;
                    break;
                }   
            }

            if (!foundOtherStreamsOnSameHandler)
            {
                _streams[channelStreamType]._pRG3hY1R1P3D7UiYiIdNoGXzWzo();    
            }
            
            _streams[channelStreamType] = null;
        }
    }

    public void Release()
    {
        // Unlike StopStream, this calls _pRG3hY1R1P3D7UiYiIdNoGXzWzo on every non-null slot, so an
        // instance shared by two slots receives it twice. Every slot ends up null.
        foreach (ChannelStreamTypes type in Enum.GetValues(typeof(ChannelStreamTypes)))
        {
            if (_streams[type] != null)
            {
                _streams[type]._pRG3hY1R1P3D7UiYiIdNoGXzWzo();
            }
            _streams[type] = null;
        }
    }
}
