/*
 * Sends sound to a channel. Frames given to ProcessSoundFrame are queued, and ReadFrames drains
 * the queue, putting each frame on one shared input-sound request and sending it over a new
 * connection.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Frames.Sound;
using Gardalor.RealTimeFrameProviding;

public class ContinuousSoundSender : SubStreamBase
{
	private ServerConnection2 _connection;
	private ProxyContiniousInputSoundRequest _proxyRequest;
	private readonly DataQueue<RawSoundFrame> _frameQueue = new DataQueue<RawSoundFrame>(8, false, false);
	private bool _stopped;

	public ContinuousSoundSender(ConnectionParameters conParams, SubStreamParameters subParams) : base(conParams, subParams)
	{
	}

	protected override bool DoPreCreateConnectionStaff()
	{
		this._stopped = false;
		var authInfo = this.Auth ?? ClientSession.CurrentUser.GetAuthInfo();
		this._proxyRequest = new ProxyContiniousInputSoundRequest(string.Empty, this.ChannelGuid, authInfo);
		return true;
	}

	protected override void ProcessSoundFrame(RawSoundFrame rawFrame)
	{
		this._frameQueue.Enqueue(rawFrame);
	}

	protected override void DoPostCreateConnectionStaff()
	{
		if (this._connection != null)
		{
			this._connection.Open();
		}
	}

	protected override void ReadFrames()
	{
		while (!this._stopped)
		{
			// Dequeue(100) can return null, which is skipped before polling again.
			var o = this._frameQueue.Dequeue(100);
			if (o == null) continue;
			this._proxyRequest.Frame = o;
			// The using body is empty, so any exchange for this frame happens in the constructor
			// and Dispose, and each frame gets its own connection.
			using (this._connection = new ServerConnection2(this._proxyRequest))
			{
			}
		}
	}

	protected override string GetStreamDescription()
	{
		return string.Empty;
	}
}
