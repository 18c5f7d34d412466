/*
 * Asks for stream information from one channel's archive between two times, for one frame type,
 * over a number of frames to analyze, in a given direction. All values are set once in the
 * constructor and only read afterwards.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetArchiveStreamInfoRequest : MultipleObjectsRequest
	{
		private DateTime fromTime;
		private DateTime toTime;
		private FrameTypes frameType;
		/// <summary>
		/// The count is passed through exactly as given; nothing here checks it for zero or
		/// negative values.
		/// </summary>
		private int analyzeCount;
		private bool forward;

		public DateTime FromTime
		{
			get { return fromTime; }
		}

		public DateTime ToTime
		{
			get { return toTime; }
		}

		public FrameTypes FrameType
		{
			get { return frameType; }
		}

		public int AnalyzeCount
		{
			get { return analyzeCount; }
		}

		public bool Forward
		{
			get { return forward; }
		}

		public GetArchiveStreamInfoRequest(ServerUrls serverUrls,
			Guid channelId, DateTime fromTime, DateTime toTime, FrameTypes frameType,
			int analyzeCount, bool forward, AuthInfo authInfo)
			: base(serverUrls, channelId, authInfo)
		{
			this.fromTime = fromTime;
			this.toTime = toTime;
			this.frameType = frameType;
			this.analyzeCount = analyzeCount;
			this.forward = forward;
		}
	}
}
