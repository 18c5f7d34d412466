/*
 * Base class for sub-streams that pull raw frames from a subclass-supplied GetFrame and raise them
 * as video or sound frame events. ReadFrames clears a volatile stop flag and loops, forwarding
 * each non-null frame that CanReceiveFrame accepts. Setting the flag ends the loop once the
 * current GetFrame call returns. Initialize must supply the multi-server config reader before
 * GetProxyServerUrl runs.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

public abstract class FrameReceiverBase : SubStreamBase
{
	protected ServerConnection2 _serverConnection;
	protected volatile bool _stopReceiverThreadMultiServer;
	protected int _fastResrevingMs;

	protected ServerUrlSelector _connectionHTTPTimeoutFromSecondThread;

	IMultiServerConfigReader _multiServerConfigReader;

	protected abstract RawFrameWrapper GetFrame();
	protected FrameReceiverBase(ConnectionParameters conParams, SubStreamParameters subParams) :
		base(conParams, subParams)
	{
		MaxRetryDelay = 4000; // 4 секунд

		var proxyConParams = conParams as ProxyConnectionParameters;
		var useFastReserving = proxyConParams != null && proxyConParams.UseFastReserving;
		// Proxy parameters with UseFastReserving set give 2500 ms. Any other parameters, including
		// non-proxy ones, give 30000 ms.
		_fastResrevingMs = ServerConnection2.GetFastReserving(useFastReserving);

		_connectionHTTPTimeoutFromSecondThread = new ServerUrlSelector(conParams);

	}

	internal void Initialize(IMultiServerConfigReader multiServerConfigReader)
	{
		_multiServerConfigReader = multiServerConfigReader;
	}

	protected override void CloseConnection()
	{
		if (_serverConnection != null)
		{
			_serverConnection.Close();
		}
	}
	/// <summary>
	/// Получает ли приёмник указанный кадр.
	/// </summary>
	/// <param name="frame"></param>
	/// <returns></returns>
	protected virtual bool CanReceiveFrame(RawFrameWrapper frame)
	{
		return true;
	}
	protected override void ReadFrames()
	{
		_stopReceiverThreadMultiServer = false;
		// GetFrame is called once before the loop and again at the end of each pass, so a null
		// frame is skipped and polling continues until the flag is set.
		RawFrameWrapper frameWrapper = GetFrame();
		while (!_stopReceiverThreadMultiServer)
		{
			if (frameWrapper != null && CanReceiveFrame(frameWrapper))
			{
				// Передаём дальше принятый кадр:
				var videoFrame = frameWrapper.Frame as RawVideoFrame;
				// A frame that is neither a video nor a sound frame is dropped without notice.
				if (videoFrame != null)
				{
					RaiseVideoFrame(videoFrame);
				}
				else
				{
					var soundFrame = frameWrapper.Frame as RawSoundFrame;
					if (soundFrame != null)
					{
						RaiseSoundFrame(soundFrame);
					}
				}
			}
			
			frameWrapper = GetFrame();
		}
	}
	protected override string GetStreamDescription()
	{
		return String.Empty;
	}

	
	/// <summary>
	/// Returns an empty string when the channel has no server or the lookup throws; the exception
	/// is only logged.
	/// </summary>
	protected string GetProxyServerUrl(AuthInfo authInfo)
	{
		try
		{
			SecServer server = _multiServerConfigReader.FindServerByChannel(ChannelGuid);
			if (server != null)
			{
				return HttpHelper.BuildUrl(server.Ip, server.Port);
			}
		}
		catch (Exception e)
		{
			LogHost.LogDebugException(e, "Ошибка при выставлении адреса для проксирования на серверной стороне");
		}
		return string.Empty;
	}
}
