namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// What records a live channel's archive, as the channel's archive commands reach it
	/// (RealTimeCameraChannel.ArchiveConroller): manual recording, the record bitrate limit and the
	/// stream the archive is written from.
	/// </summary>
	public interface IChannelArchiveController
	{
		void SetManualRecordState(RecordInitiatorTypes initiator, bool recState, int timeIntervalMs);

		void SetArchiveBitrateLimiter(RecordInitiatorTypes initiator, bool isLimited, int timeIntervalMs);

		void MakeChangeArchiveStreamToAlternative();

		void MakeChangeArchiveStreamToMain(int timeIntervalMs);
	}
}
