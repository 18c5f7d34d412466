/*
 * Receives live video for a channel through a proxy request and reports failures to the URL
 * selector. It also drops P-frames whose predecessor is not the last accepted video frame.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

public class VideoReceiver : FrameReceiverBase
{
	protected override bool DoPreCreateConnectionStaff()
	{
		bool bIsVideoMainstream = subParams.StreamType == StreamTypes.Main;
		Guid logId = bIsVideoMainstream ? RequestId : SessionId;
		var proxy = _urlSelector.GetServerUrl();
		var authInfo = Auth ?? ClientSession.CurrentUser.GetAuthInfo();
		if (string.IsNullOrEmpty(proxy))
		{
			proxy = GetCoreServerUrl(authInfo);
		}
		var proxyRequest = new ProxyRequest(proxy, ChannelGuid, authInfo, true, bIsVideoMainstream, logId)
		{
			TimeoutMs = TimeoutMs
		};
		try
		{
			// A failed construction counts toward the selector's switch to the reserving server
			// before the exception propagates.
			_connection = new ServerConnection2(proxyRequest);
		}
		catch (Exception)
		{
			_urlSelector.RegisterFailure();
			throw;
		}
		return true;
	}

	private Gardalor.RealTimeFrameProviding.FrameId _prevVideoFrameId;

	protected override RawFrameWrapper GetFrame()
	{
		RawFrameWrapper rawFrame = _connection.ReadResponse() as RawFrameWrapper;
		if (rawFrame == null)
		{
			_urlSelector.RegisterFailure();
			_connectionLost = true;
			return null;
		}
		// Only video frames move _prevVideoFrameId, so other frames pass without breaking the
		// chain. After a P-frame is dropped, the following P-frames are dropped too until a non-P
		// video frame arrives.
		if (rawFrame.IsPFrame())
		{
			if (!rawFrame.PrevFrameId.HasValue || rawFrame.PrevFrameId.Value != _prevVideoFrameId)
				return null;
		}
		if (rawFrame.IsVideoFrame())
			_prevVideoFrameId = rawFrame.Id;
		return rawFrame;
	}

	public VideoReceiver(ConnectionParameters conParams, SubStreamParameters subParams)
		: base(conParams, subParams)
	{
	}
}
