/*
 * Immutable request for the frames of one archive episode, bundling receiver parameters, a
 * buffered video frame limit and the episode id. The object id given to the base request is the
 * channel id from the receiver parameters.
 */
using Gardalor.Archiving;
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class EpisodeFramesRequest : MultipleObjectsRequest
    {
        private readonly int _maxBufferedVideoFrames;
        private readonly ArchiveFramesReceiverParams _receiverParams;
        private readonly long _episodeId;

        public EpisodeFramesRequest(ServerUrls serverUrls, ArchiveFramesReceiverParams receiverParams,
            int maxBufferedVideoFrames, long episodeId, AuthInfo authInfo)
            : base(serverUrls, receiverParams.ChannelId, authInfo)
        {
            _receiverParams = receiverParams;
            _maxBufferedVideoFrames = maxBufferedVideoFrames;
            _episodeId = episodeId;
        }

        public int MaxBufferedVideoFrames => _maxBufferedVideoFrames;

        public ArchiveFramesReceiverParams ReceiverParams => _receiverParams;

        public long EpisodeId => _episodeId;
    }
}
