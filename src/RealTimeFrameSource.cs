/*
 * Supplies real-time frames for one sub-stream from a ServerStreamConnection. Connect opens the
 * connection and records failures. GetFrame drops dependent frames that do not follow the last
 * accepted video frame.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

public class RealTimeFrameSource : RealTimeFrameSourceBase
{
  private FrameId _prevVideoFrameId;

  public RealTimeFrameSource(ConnectionParameters conParams, SubStreamParameters subParams)
    : base(conParams, subParams)
  {
  }

  protected override bool Connect()
  {
    Guid channel = StreamChannelIds[subParams.StreamType];
    AuthInfo authInfo = AuthInfo ?? SessionContext.CurrentUser.GetAuthInfo();
    ServerUrls defaultUrls = ConnectionStatistics.GetDefaultUrls();
    // Falls back to GetServerUrls when the statistics hold no usable URLs.
    if (defaultUrls.IsUrlsNullOrEmpty())
      defaultUrls = this.GetServerUrls();
    ProxyRequest request = new ProxyRequest(defaultUrls, ChannelId, authInfo, true, subParams.StreamType, channel)
    {
      TimeoutMs = ConnectionTimeoutMs
    };
    try
    {
      this.serverConnection = new ServerStreamConnection(request);
    }
    catch (Exception)
    {
      ConnectionStatistics.RegisterFailure();
      throw;
    }
    return true;
  }

  protected override RawFrameWrapper GetFrame()
  {
    // Any result that is not a RawFrameWrapper ends the stream and counts as a failure.
    if (!(this.serverConnection.GetNextObject() is RawFrameWrapper frame))
    {
      ConnectionStatistics.RegisterFailure();
      this.isEndOfStream = true;
      return (RawFrameWrapper) null;
    }
    // For example, if the last video id is A and a dependent frame names B, it is dropped. The
    // tracked id then stays A, so later dependents are dropped until an independent video frame
    // resets it.
    if (frame.IsDependentFrame() && (!frame.PrevFrameId.HasValue || frame.PrevFrameId.Value != this._prevVideoFrameId))
      return (RawFrameWrapper) null;
    if (frame.IsVideoFrame())
      this._prevVideoFrameId = frame.Id;
    return frame;
  }
}
