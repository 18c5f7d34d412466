using System;

using Gardalor;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Соединение с сервером. Мультисерверный вариант использует конфигурацию для использования подключения
/// к соответствующим серверам по найденным каналам.
/// </summary>
public class ProxyConnectionFactory : CameraServiceBase
{
	/// <summary>
	/// Set only by the constructor and checked for null there, so every receiver created by this
	/// factory gets a non-null reader in OnStreamCreated.
	/// </summary>
	readonly IMultiServerConfigReader _multiServerConfigReader;

	#region Конструкторы

	/// <summary>
	/// Конструктор мультисерверного подключения
	/// </summary>
	/// <param name="multiServerConfigReader">
	/// Объект, предоставляющий возможность находить сервер по каналу.
	/// Требуется для работы этого класса.
	/// </param>
	/// <param name="conParams"></param>
	/// <param name="subParams"></param>
	/// <param name="authInfo"></param>
	public ProxyConnectionFactory(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader, ConnectionParameters conParams, SubStreamParameters[] subParams, AuthInfo authInfo) :
		this(serverForChannelResolver, multiServerConfigReader, conParams, subParams)
	{
		CurrentAuthInfo = authInfo;
	}

	/// <summary>
	/// Конструктор мультисерверного подключения
	/// </summary>
	/// <param name="multiServerConfigReader">
	/// Объект, предоставляющий возможность находить сервер по каналу.
	/// Требуется для работы этого класса.
	/// </param>
	/// <param name="conParams"></param>
	/// <param name="subParams"></param>
	public ProxyConnectionFactory(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader, ConnectionParameters conParams, SubStreamParameters[] subParams) :
		base(serverForChannelResolver, conParams, subParams)
	{
		// Checked here and not left to the receivers, because FrameReceiverBase calls the reader
		// without a null check when it looks up the server URL.
		if (multiServerConfigReader == null)
			throw new ArgumentNullException("multiServerConfigReader");
		_multiServerConfigReader = multiServerConfigReader;

		// Main and secondary channels use the same receiver types. The PlaybackOfRealtime and
		// Cloud streams below also share ArchiveFrameReceiver.
		StreamClassByType[ChannelStreamTypes.VideoMainChannel] = typeof(VideoReceiver);
		StreamClassByType[ChannelStreamTypes.SoundMainChannel] = typeof(SoundReceiver);
		StreamClassByType[ChannelStreamTypes.VideoSecondaryChannel] = typeof(VideoReceiver);
		StreamClassByType[ChannelStreamTypes.SoundSecondaryChannel] = typeof(SoundReceiver);
		StreamClassByType[ChannelStreamTypes.Audio] = typeof(ContinuousSoundSender);

		StreamClassByType[ChannelStreamTypes.PlaybackOfRealtime] = typeof(ArchiveFrameReceiver);
		StreamClassByType[ChannelStreamTypes.Cloud] = typeof(ArchiveFrameReceiver);
	}

	#endregion Конструкторы

	/// <summary>
	/// The base handler runs first. Only FrameReceiverBase streams receive the config reader, so
	/// other stream types, such as the sound sender, get no Initialize call.
	/// </summary>
	protected override void OnStreamCreated(SubStreamBase subChannel)
	{
		base.OnStreamCreated(subChannel);
		var scm = subChannel as FrameReceiverBase;
		if (scm != null)
		{
			scm.Initialize(_multiServerConfigReader);
		}
	}
}
