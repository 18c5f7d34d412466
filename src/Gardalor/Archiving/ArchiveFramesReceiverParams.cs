using System;
using Gardalor.NewArchive;

namespace Gardalor.Archiving
{
    /// <summary>
    /// What an archive frames receiver asks the server for: the channel, the link of the frame to
    /// start at (and, when missing reference frames are shown, the link of the frame to enter at),
    /// direction, speed and the frame and cache options. Sent inside ArchiveFramesRequest and
    /// EpisodeFramesRequest.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveFramesReceiverParams
    {
        private readonly Guid _groupId;
        private readonly Guid _channelId;
        private readonly FrameLink _videoLink;
        private readonly FrameLink _entryFrameLink;
        private readonly Guid _sessionId;
        private readonly bool _isForward;
        private readonly double _speed;
        private readonly bool _onlyIFrames;
        private readonly bool _holdReferenceFrames;
        private readonly bool _useKeyFramesCache;
        private readonly bool _useFramesCache;
        private readonly SearchTypes _searchType;
        private readonly bool _disableOldArchive;

        public ArchiveFramesReceiverParams(Guid groupId, Guid channelId, FrameLink videoLink, FrameLink entryFrameLink,
            Guid sessionId, bool isForward, double speed, bool onlyIFrames, bool holdReferenceFrames,
            bool useKeyFramesCache, bool useFramesCache, SearchTypes searchType, bool disableOldArchive)
        {
            _groupId = groupId;
            _channelId = channelId;
            _videoLink = videoLink;
            _entryFrameLink = entryFrameLink;
            _sessionId = sessionId;
            _isForward = isForward;
            _speed = speed;
            _onlyIFrames = onlyIFrames;
            _holdReferenceFrames = holdReferenceFrames;
            _useKeyFramesCache = useKeyFramesCache;
            _useFramesCache = useFramesCache;
            _searchType = searchType;
            _disableOldArchive = disableOldArchive;
        }

        public Guid ChannelId
        {
            get { return _channelId; }
        }

        public Guid SessionId
        {
            get { return _sessionId; }
        }

        /// <summary>
        /// Null when there is no frame to start at; then nothing is downloaded.
        /// </summary>
        public FrameLink VideoLink
        {
            get { return _videoLink; }
        }
    }
}
