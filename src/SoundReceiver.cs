/*
 * Receives live sound for a channel through a proxy request, passes only sound frames on, and
 * reports connection failures to the URL selector.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class SoundReceiver : FrameReceiverBase
{
	protected override bool DoPreCreateConnectionStaff()
	{
		bool isMainstream = subParams.StreamType == StreamTypes.Main;
		// Main streams are logged under RequestId and other streams under SessionId. A null or
		// empty selector URL falls back to GetCoreServerUrl.
		var logId = isMainstream ? RequestId : SessionId;
		var proxy = _urlSelector.GetServerUrl();
		var authInfo = Auth ?? ClientSession.CurrentUser.GetAuthInfo();
		if (string.IsNullOrEmpty(proxy))
		{
			proxy = GetCoreServerUrl(authInfo);
		}
		var proxyRequest = new Gardalor.ClientServer.ProxyRequest(proxy, ChannelGuid, authInfo, false, isMainstream, logId)
		{
			TimeoutMs = TimeoutMs
		};
		try
		{
			_connection = new ServerConnection2(proxyRequest);
		}
		catch (System.Exception)
		{
			_urlSelector.RegisterFailure();
			throw;
		}
		return true;
	}

	protected override RawFrameWrapper GetFrame()
	{
		RawFrameWrapper rawFrame = _connection.ReadResponse() as RawFrameWrapper;
		// A response that is not a raw frame counts as a failure and marks the connection as lost.
		if (rawFrame == null)
		{
			_urlSelector.RegisterFailure();
			_connectionLost = true;
		}
		return rawFrame;
	}

	protected override bool CanReceiveFrame(RawFrameWrapper frame)
	{
		return frame.IsSoundFrame();
	}
	public SoundReceiver(ConnectionParameters conParams, SubStreamParameters subParams)
		: base(conParams, subParams)
	{
	}
}
