/*
 * Manages one camera channel's real-time streams as a table keyed by every ChannelStreamTypes
 * value, each entry holding the SubStreamBase that serves that type or null. StartStream builds a
 * provider by reflection from the type registered in StreamClassByType, or reuses a running one of
 * the same class so several stream types share one connection. StopStream stops a provider only
 * when no other key still points to it. Providers' frames and events come back through two
 * handlers that relabel them with the stream types they serve and re-raise them as this object's
 * NewRawFrame and NewRawEvent.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.Config.ConfigProviding;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Sound;
using System.ServiceModel;

public abstract class CameraServiceBase : ICameraServiceProvider
{
	readonly IServerForChannelResolver _serverForChannelResolver;
	readonly ConnectionParameters _conParams;
	readonly SubStreamParameters[] _subParams;
	private AuthInfo _authInfo;

	protected AuthInfo CurrentAuthInfo
	{
		get { return _authInfo; }
		set { _authInfo = value; }
	}

	readonly object _sync = new object();
	/// <summary>
	/// Null means the type is inactive; several keys may hold the same provider instance when
	/// streams are shared.
	/// </summary>
	readonly Dictionary<ChannelStreamTypes, SubStreamBase> _realTimeFrameProviders = new Dictionary<ChannelStreamTypes, SubStreamBase>();

	/// <summary>
	/// Type to instantiate per stream type; a null entry makes StartStream a no-op for that type,
	/// so subclasses must fill it before starting streams.
	/// </summary>
	public Dictionary<ChannelStreamTypes, Type> StreamClassByType = new Dictionary<ChannelStreamTypes, Type>();
	/// <summary>
	/// Both ids are assigned to every provider this instance creates, as SessionId and RequestId.
	/// </summary>
	readonly Guid _aggregationId = Guid.NewGuid();
	readonly Guid _aggregationWithTaskProcessingId = Guid.NewGuid();

	protected CameraServiceBase(IServerForChannelResolver serverForChannelResolver, ConnectionParameters conParams, SubStreamParameters[] subParams)
	{
		_serverForChannelResolver = serverForChannelResolver;
		_conParams = conParams;
		_subParams = subParams;

		// Pre-adding every enum value lets the indexers elsewhere read any defined type without a
		// missing-key exception.
		foreach (ChannelStreamTypes channelStreamType in Enum.GetValues(typeof(ChannelStreamTypes)))
		{
			this._realTimeFrameProviders.Add(channelStreamType, null);
			this.StreamClassByType.Add(channelStreamType, null);
		}
	}

	public void SendSound(RawSoundFrame frame)
	{
		lock (_sync)
		{
			// AudioOut is started lazily on first use; if no class is registered for it the entry
			// stays null and the frame is dropped.
			StartStream(ChannelStreamTypes.AudioOut);
			if (this._realTimeFrameProviders[ChannelStreamTypes.AudioOut] != null)
			{
				this._realTimeFrameProviders[ChannelStreamTypes.AudioOut].HandleSoundFrame(frame);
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

	private ProxyArchiveController _deviceArchiveConnection;

	public IDeviceArchiveController GetDeviceArchiveController()
	{
		// The server is resolved on every call, but the connection is built once and cached, so
		// later calls keep the first endpoint.
		var server = this._serverForChannelResolver.FindServerByChannel(_conParams.Id);
		var endpointAddress = HttpHelper.BuildUrl(server.Ip, server.Port);

		return _deviceArchiveConnection ?? (_deviceArchiveConnection = new ProxyArchiveController(endpointAddress, this._conParams));
	}

	private void NewRawFrameReceived(ChannelStreamTypes streamType, RawFrame frame)
	{
		// Copying the delegate to a local keeps an unsubscribe between the check and the call from
		// causing a null invocation.
		var eventHandler = NewRawFrame;
		if (eventHandler != null)
		{
			eventHandler(this, new NewRawFrameEventArgs(streamType, frame));
		}
	}

	public void RaiseNewRawEvent(object argument)
	{
		var eventHandler = NewRawEvent;
		if (eventHandler != null)
		{
			eventHandler(this, new NewEventEventArgs(argument));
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

	public event NewRawFrameEventHandler NewRawFrame;
	public event NewRawEventHandler NewRawEvent;

	public bool IsStreamActive(ChannelStreamTypes streamType)
	{
		lock (_sync)
		{
			return (this._realTimeFrameProviders[streamType] != null);
		}
	}

	protected StreamTypes GetCorrectStreamTypeForChannelMediaStreamType(ChannelStreamTypes channelStreamType)
	{
		// SubVideo and SubAudio map to Alternative, every other type to Main; StartStream uses
		// this to share providers only within the same half.
		return channelStreamType == ChannelStreamTypes.SubVideo
			|| channelStreamType == ChannelStreamTypes.SubAudio ? StreamTypes.Alternative : StreamTypes.Main;
	}

	protected ChannelStreamTypes MapToParentStreamType(ChannelStreamTypes channelStreamType)
	{
		// Audio maps to Video, SubAudio to SubVideo and RelayAudio to RelayVideo; any other type
		// throws.
		switch (channelStreamType)
		{
			case ChannelStreamTypes.Audio:
				return ChannelStreamTypes.Video;
			case ChannelStreamTypes.SubAudio:
				return ChannelStreamTypes.SubVideo;
			case ChannelStreamTypes.RelayAudio:
				return ChannelStreamTypes.RelayVideo;
			default:
				throw new ArgumentOutOfRangeException("channelStreamType");
		}
	}

	public void StartStream(ChannelStreamTypes channelStreamType)
	{
		lock (_sync)
		{
			if (this._realTimeFrameProviders[channelStreamType] != null)
			{
				return;
			}

			var constructorInfo = this.StreamClassByType[channelStreamType];
			if (constructorInfo == null)
			{
				return;
			}

			SubStreamBase realTimeFrameProviderBase;

			// The enum is tested as bit flags. Outside the four aggregated types, any running
			// provider of the same class is reused.
			if ((channelStreamType & (ChannelStreamTypes.Video | ChannelStreamTypes.SubVideo | ChannelStreamTypes.Audio | ChannelStreamTypes.SubAudio)) == 0)//Not aggregated
			{
				var item = this._realTimeFrameProviders.FirstOrDefault(a => a.Value != null &&
					this.StreamClassByType[a.Key] == constructorInfo);

				if (item.Value != null)
				{
					this._realTimeFrameProviders[channelStreamType] = item.Value;
					return;
				}
			}
			else//Aggregated
			{
				// Aggregated types also need a matching Main/Alternative group: Audio can join
				// Video's provider, but SubAudio cannot.
				var expectedStreamType = this.GetCorrectStreamTypeForChannelMediaStreamType(channelStreamType);

				var item = this._realTimeFrameProviders.FirstOrDefault(a => a.Value != null &&
					this.GetCorrectStreamTypeForChannelMediaStreamType(a.Key) == expectedStreamType &&
					this.StreamClassByType[a.Key] == constructorInfo);

				var foundProvider = item.Value;
				if (foundProvider != null)
				{
					this._realTimeFrameProviders[channelStreamType] = foundProvider;
					return;
				}
			}

			if ((channelStreamType & (ChannelStreamTypes.RelayVideo | ChannelStreamTypes.RelayAudio)) != 0)
			{
				// Relay streams take their play parameters from the archive connection, which is
				// created here through GetDeviceArchiveController if it does not exist yet.
				if (this._deviceArchiveConnection == null)
				{
					GetDeviceArchiveController();
				}
				realTimeFrameProviderBase = (SubStreamBase)Activator.CreateInstance(constructorInfo,
					this._conParams,
					this._deviceArchiveConnection.GetPlayParameters());
			}
			else if (!constructorInfo.GetConstructors().Any(x => x.GetParameters().Any(y => y.ParameterType == typeof(SubStreamParameters[]))))
			{
				// When no constructor takes the whole array, one entry is passed: SubVideo or
				// SubAudio gets _subParams[1], every other type _subParams[0].
				var subParamsIndex = 0;
				if ((channelStreamType & (ChannelStreamTypes.SubVideo | ChannelStreamTypes.SubAudio)) != 0)
				{
					subParamsIndex = 1;
				}

				realTimeFrameProviderBase = (SubStreamBase)Activator.CreateInstance(constructorInfo,
					this._conParams,
					this._subParams[subParamsIndex]);
			}
			else
			{
				realTimeFrameProviderBase = (SubStreamBase)Activator.CreateInstance(constructorInfo,
					this._conParams,
					this._subParams);
			}

			// Runs before auth, subscription and StartReceiving, so a subclass can configure the
			// provider before it receives anything.
			this.OnStreamCreated(realTimeFrameProviderBase);

			if (this.CurrentAuthInfo != null)
			{
				realTimeFrameProviderBase.Auth = this.CurrentAuthInfo;
			}

			// The entry is stored and handlers attached before StartReceiving, so frames raised on
			// start find the key active and are forwarded.
			this._realTimeFrameProviders[channelStreamType] = realTimeFrameProviderBase;
			realTimeFrameProviderBase.NewRawFrame += this.RealTimeFrameProvider_NewRawFrameEventHandler;
			realTimeFrameProviderBase.NewRawEvent += this.RealTimeFrameProvider_NewEventEventHandler;
			realTimeFrameProviderBase.SessionId = this._aggregationId;
			realTimeFrameProviderBase.RequestId = this._aggregationWithTaskProcessingId;

			realTimeFrameProviderBase.StartReceiving();
		}
	}

	protected virtual void OnStreamCreated(SubStreamBase realTimeFrameProvider)
	{
	}

	private void RealTimeFrameProvider_NewRawFrameEventHandler(object sender, NewRawFrameEventArgs e)
	{
		// A SoundReceiver may serve both Audio and SubAudio; its frame is sent once for each audio
		// key pointing at it.
		if (sender is SoundReceiver && (e.StreamType & (ChannelStreamTypes.Audio | ChannelStreamTypes.SubAudio)) != 0)
		{
			var subscribers = new List<ChannelStreamTypes>();
			lock (_sync)
			{
				foreach (var sameProvider in this._realTimeFrameProviders.Where(a => ((a.Key & (ChannelStreamTypes.Audio | ChannelStreamTypes.SubAudio)) != 0 && sender == a.Value)))
				{
					subscribers.Add(sameProvider.Key);
				}
			}

			// Events are raised after the lock is released, so subscriber code runs without
			// holding _sync.
			foreach (var subscriber in subscribers)
			{
				this.NewRawFrameReceived(subscriber, e.Frame);
			}
		}
		else
		{
			// Frames for a key that was stopped are dropped; this read is not under _sync.
			if (this._realTimeFrameProviders[e.StreamType] != null)
			{
				this.NewRawFrameReceived(e.StreamType, e.Frame);
			}
		}
	}

	private void RealTimeFrameProvider_NewEventEventHandler(object sender, NewEventEventArgs e)
	{
		if (e.Event is DeviceNoDataConnectionEvent)
		{
			// The mask collects every key served by the sender, e.g. a provider shared by Video
			// and Audio gives Video | Audio.
			ChannelStreamTypes streamTypesMask = 0;
			foreach (ChannelStreamTypes streamType in Enum.GetValues(typeof(ChannelStreamTypes)))
			{
				if (this._realTimeFrameProviders[streamType] == sender)
				{
					streamTypesMask |= streamType;
				}
			}
			((DeviceNoDataConnectionEvent)e.Event).StreamTypesMask = streamTypesMask;
		}
		this.RaiseNewRawEvent(e.Event);
	}

	public void StopStream(ChannelStreamTypes channelStreamType)
	{
		lock (_sync)
		{
			if (this._realTimeFrameProviders[channelStreamType] == null)
			{
				return;
			}

			// The provider is stopped only if no other key still shares it; otherwise only this
			// key is detached.
			var otherIsActive = false;
			foreach (ChannelStreamTypes channelStreamTypeCurrent in Enum.GetValues(typeof(ChannelStreamTypes)))
			{
				if (channelStreamTypeCurrent != channelStreamType &&
					this._realTimeFrameProviders[channelStreamTypeCurrent] != null &&
					this._realTimeFrameProviders[channelStreamTypeCurrent] == this._realTimeFrameProviders[channelStreamType])
				{
					otherIsActive = true;
					break;
				}
			}

			if (!otherIsActive)
			{
				this._realTimeFrameProviders[channelStreamType].StopReceiving();
			}

			// The key is cleared in both cases, so IsStreamActive reports false and frames for it
			// are no longer forwarded.
			this._realTimeFrameProviders[channelStreamType] = null;
		}
	}

	public void Release()
	{
		// Runs without _sync; a provider shared by several keys gets StopReceiving once per key
		// pointing to it.
		foreach (var channelStreamType in Enum.GetValues(typeof(ChannelStreamTypes)))
		{
			if (this._realTimeFrameProviders[(ChannelStreamTypes)channelStreamType] != null)
			{
				this._realTimeFrameProviders[(ChannelStreamTypes)channelStreamType].StopReceiving();
			}
			this._realTimeFrameProviders[(ChannelStreamTypes)channelStreamType] = null;
		}
	}
}
