/*
 * Immutable, serializable request for an archive episode's frames. It stores the episode id, a cap
 * on buffered video frames and the receiver parameters. The receiver parameters' channel id goes
 * to the base request.
 */
using System;
using Gardalor.Archiving;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
	[Serializable, GardalorSerializable]
	public class EpisodeFramesRequest : MultipleObjectsRequest
	{
		private readonly long _episodeId;
		private readonly int _maxBufferedVideoFrames;
		private readonly ArchiveFramesReceiverParams _receiverParams;

		/// <summary>
		/// receiverParams must be non-null, because its ChannelId is read while the base
		/// constructor is called, before this body runs.
		/// </summary>
		public EpisodeFramesRequest(ServerUrls serverUrls, ArchiveFramesReceiverParams receiverParams, int maxBufferedVideoFrames, long episodeId, AuthInfo authInfo)
			: base(serverUrls, receiverParams.ChannelId, authInfo)
		{
			_receiverParams = receiverParams;
			_maxBufferedVideoFrames = maxBufferedVideoFrames;
			_episodeId = episodeId;
		}

		public int MaxBufferedVideoFrames
		{
			get { return _maxBufferedVideoFrames; }
		}

		public ArchiveFramesReceiverParams ReceiverParams
		{
			get { return _receiverParams; }
		}

		public long EpisodeId
		{
			get { return _episodeId; }
		}
	}
}
