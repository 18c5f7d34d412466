/*
 * Plays archived frames for one channel. The pre-connection step builds an archive-frames request
 * and a streaming connection, and the post step opens that connection. ReadFrames then pulls
 * responses until one comes back null. Raw frames are checked for P-frame continuity before video
 * or sound is raised, and core events are forwarded as raw events.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFrameReceiver : SubStreamBase
{
	private ServerConnection2 _connection;
	private volatile bool _stopped;
	private FrameId _prevFrameId;
	private readonly ArchiveSubStreamParameters _archiveSubParams;
	public ArchiveFrameReceiver(ConnectionParameters conParams, ArchiveSubStreamParameters subParams) : base(conParams, subParams)
	{
		this._archiveSubParams = subParams;
	}

	protected override bool DoPreCreateConnectionStaff()
	{
		var authInfo = AuthInfo.GetCurrent();
		// The start time, direction, speed and search mode come from the parameters captured in
		// the constructor.
		var proxyRequest = new ProxyDeviceArchiveFramesRequest(
		string.Empty,
		this.ChannelGuid,
		authInfo,
		_archiveSubParams.StartTime,
		_archiveSubParams.Forward,
		_archiveSubParams.Speed,
		_archiveSubParams.DvrSearchMode,
		false,
		false);
		this._connection = new ServerConnection2(proxyRequest)
		{
			IsStreaming = true
		};
		return true;
	}

	protected override void DoPostCreateConnectionStaff()
	{
		if (this._connection != null)
		{
			this._connection.Open();
		}
	}

	private object GetFrameFromRemoteProcedure()
	{
		var o = this._connection.ReadResponse();
		if (o == null)
		{
			this._stopped = true;
		}
		if (o is RawFrameWrapper)
		{
			o = this.GetFrame(o as RawFrameWrapper);
		}
		return o;
	}
	/// <summary>
	/// A P-frame is accepted only if its PrevFrameId equals the id of the last accepted frame. A
	/// rejected frame leaves _prevFrameId unchanged, so later P-frames are dropped until a non-P
	/// frame restarts the chain. Example: frames 1 and then 2 (prev 1) are accepted, 4 (prev 3) is
	/// dropped, and 5 (prev 4) is dropped because 2 is still the last id.
	/// </summary>
	private RawFrameWrapper GetFrame(RawFrameWrapper rawFrame)
	{
		if (rawFrame.IsPFrame())
		{
			if (!rawFrame.PrevFrameId.HasValue || this._prevFrameId != rawFrame.PrevFrameId.Value)
				return null;
		}
		this._prevFrameId = rawFrame.Id;
		return rawFrame;
	}

	protected override void ReadFrames()
	{
		this._stopped = false;
		var current = this.GetFrameFromRemoteProcedure();

		// A null from GetFrame, which is a dropped P-frame, leaves _stopped false. It matches
		// neither branch, and the next response is read.
		while (!this._stopped)
		{
			if (current is RawFrameWrapper)
			{
				RawFrameWrapper o = current as RawFrameWrapper;
				if ((o is RawFrameWrapper) && o.Frame is RawVideoFrame)
				{
					RaiseVideoFrame((RawVideoFrame)o.Frame);
				}
				else
				{
					if ((o is RawFrameWrapper) && o.Frame is Gardalor.Frames.Sound.RawSoundFrame)
					{
						this.RaiseSoundFrame((Gardalor.Frames.Sound.RawSoundFrame)o.Frame);
					}
				}
			}
			else
			{
				if (current is CoreEvent)
				{
					OnNewRawEvent(((CoreEvent)current).RawEvent);
				}
			}
			current = this.GetFrameFromRemoteProcedure();
		}
	}
	protected override string GetStreamDescription()
	{
		return string.Empty;
	}
}
