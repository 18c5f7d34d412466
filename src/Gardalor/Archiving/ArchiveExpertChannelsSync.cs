/*
 * Keeps several archive channels in step for playback; each channel has a place index that maps to
 * an IArchiveNavigator. Three lookups wrap a provider frame in an ArchiveChannelsSyncResult: the
 * previous frame, the nearest frame and the first frame. GetNextSrcId scans the inherited DataMap
 * to choose the channel whose pending frame comes next in the playback direction, and the
 * overridden fetch methods load the next result for that place index. Caching providers get extra
 * handling when a frame step goes against the direction the provider reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.NewArchive;


namespace Gardalor.Archiving
{
    class ArchiveExpertChannelsSync
        : ArchiveChannelsSync<FrameRequestDataWithLink>
    {
        /// <summary>
        /// The keys become the base channel list, so every place index used below is a key here,
        /// and an unknown index makes the indexer throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<int, IArchiveNavigator> _archiveProvidersMap;
        /// <summary>
        /// These settings are fixed per instance and passed unchanged to each FindPreviousFrame and
        /// FindNearestFrame call; _isForward also decides ordering in GetNextSrcId.
        /// </summary>
        readonly bool _isForward;
        readonly double _playSpeed;
        readonly bool _canSkipFrames;
        readonly int _maxBufferedFrames;
        readonly Guid _groupId;
        readonly bool _isLoadSound;
        readonly DateTime? _startTime;

        public ArchiveExpertChannelsSync(Dictionary<int, IArchiveNavigator> archiveProvidersMap,
            bool isForward, double playSpeed, bool canSkipFrames, int maxBufferedFrames, Guid groupId,
            bool isLoadSound = false, DateTime? startTime = null)
            : base(archiveProvidersMap.Keys.ToList())
        {
            _archiveProvidersMap = archiveProvidersMap;
            _isForward = isForward;
            _playSpeed = playSpeed;
            _canSkipFrames = canSkipFrames;
            _maxBufferedFrames = maxBufferedFrames;
            _groupId = groupId;
            _isLoadSound = isLoadSound;
            _startTime = startTime;
        }

        public ArchiveChannelsSyncResult<FrameRequestDataWithLink> PickDataForPlaceIndex(int placeIndex)
        {
            // Every lookup here builds the same three-way value: false with no frame, the frame's
            // IsEndOfArchive for a picture frame, and null for any other frame type.
            bool? isKeyFrame = null;
            using (var frame = _archiveProvidersMap[placeIndex].FindPreviousFrame(_isForward, _playSpeed, _canSkipFrames,
                _isLoadSound, _maxBufferedFrames, 0x1d4c0, _groupId, SearchTypes.Nearest, _startTime, false, false, false))
            {
                if (frame == null) isKeyFrame = false;
                else if (frame.FrameType == FrameTypes.Picture)
                    isKeyFrame = frame.IsEndOfArchive;
                return new ArchiveChannelsSyncResult<FrameRequestDataWithLink>(placeIndex, frame, isKeyFrame);
            }
        }

        public override int GetNextSrcId()
        {
            // Int32.MinValue is returned when no entry qualifies, so callers get an index that can
            // never be a real channel.
            var result = Int32.MinValue;
            DateTime? primaryTimestamp = null;
            foreach (var keyValuePair in DataMap)
            {
                // Entries whose IsEndOfData already holds a value are skipped, so finished
                // channels never win.
                if (!keyValuePair.Value.IsEndOfData.HasValue)
                {
                    var dataWithMaxValidSourceTimeout = keyValuePair.Value.Data.Link;
                    if (dataWithMaxValidSourceTimeout != null)
                    {
                        // Forward play keeps the earliest timestamp and backward play keeps the
                        // latest. For example, going forward with one channel at 10:00:05 and
                        // another at 10:00:02, the second channel wins. On equal timestamps the
                        // first entry seen is kept, because the comparison includes equality.
                        if (primaryTimestamp != null)
                        {
                            if (_isForward && dataWithMaxValidSourceTimeout.timestmp >= primaryTimestamp.Value ||
                                !_isForward && dataWithMaxValidSourceTimeout.timestmp <= primaryTimestamp.Value)
                                    continue;
                        }
                        primaryTimestamp = dataWithMaxValidSourceTimeout.timestmp;
                        // The result is the stored PlaceIndex, not the dictionary key.
                        result = keyValuePair.Value.PlaceIndex;
                    }
                }
            }
            return result;
        }

        protected override ArchiveChannelsSyncResult<FrameRequestDataWithLink> GetDataForSrcId(int placeIndex)
        {
            bool? isKeyFrame = null;
            // This matches PickDataForPlaceIndex except that it asks for the nearest frame instead
            // of the previous one.
            using (var frame = _archiveProvidersMap[placeIndex].FindNearestFrame(_isForward, _playSpeed, _canSkipFrames,
                _isLoadSound, _maxBufferedFrames, 0x1d4c0, _groupId, SearchTypes.Nearest, _startTime, false, false, false))
            {
                if (frame == null) isKeyFrame = false;
                else if (frame.FrameType == FrameTypes.Picture)
                    isKeyFrame = frame.IsEndOfArchive;
                return new ArchiveChannelsSyncResult<FrameRequestDataWithLink>(placeIndex, frame, isKeyFrame);
            }
        }

        protected override ArchiveChannelsSyncResult<FrameRequestDataWithLink> CheckAndTakeNextDataForPlaceIndex(
            int placeIndex, bool isPlayForward, bool isFrameStep)
        {
            // Providers that do not cache always use the nearest-frame lookup, whatever the
            // direction or step mode.
            if (!(_archiveProvidersMap[placeIndex] is CachingArchiveProvider))
                return GetDataForSrcId(placeIndex);
            // The flag is true when the requested direction differs from what IsPlayForward
            // reports for the provider. Only a frame step in that mismatched case goes on to the
            // timestamp comparison below.
            var dataIsUnavailableInTheFutureOrPast = isPlayForward != IsPlayForward(placeIndex);
            if (!dataIsUnavailableInTheFutureOrPast || !isFrameStep)
                return PickDataForPlaceIndex(placeIndex);
            var lastFrameForPlaceIndex = GetLastDataForPlaceIndex(placeIndex);
            var dataForPlaceIndex = PickDataForPlaceIndex(placeIndex);
            // Equal timestamps mean stepping against the cached direction produced the same frame
            // again, so a fresh fetch and a dependent frame are built instead of repeating it. With
            // no frame on either side there is nothing to compare, and the picked result (the end
            // of data when it holds no frame) is returned. Results not handed on are disposed.
            using (lastFrameForPlaceIndex)
                if (dataForPlaceIndex.Data == null || lastFrameForPlaceIndex.Data == null ||
                    dataForPlaceIndex.Data.Link.timestmp != lastFrameForPlaceIndex.Data.Link.timestmp)
                    return dataForPlaceIndex;
            // The nearest-frame lookup runs between the two previous-frame lookups. Its result is
            // disposed straight away, and only the second pick is used.
            dataForPlaceIndex.Dispose();
            dataForPlaceIndex = GetDataForSrcId(placeIndex);
            dataForPlaceIndex.Dispose();
            dataForPlaceIndex = PickDataForPlaceIndex(placeIndex);
            using (dataForPlaceIndex)
                return CreateDataWithDependencyForPlaceIndex(dataForPlaceIndex, placeIndex);
        }

        protected override ArchiveChannelsSyncResult<FrameRequestDataWithLink> PrepareNextDataForPlaceIndex(int placeIndex)
        {
            // The fetched frame is stored first so the entry is never left stale; it is replaced
            // (and disposed) by the preview only when the preview holds data.
            DataMap[placeIndex] = GetDataForSrcId(placeIndex);
            var dataForPlaceIndex = PickDataForPlaceIndex(placeIndex);
            if (dataForPlaceIndex.Data != null)
            {
                DataMap[placeIndex].Dispose();
                DataMap[placeIndex] = dataForPlaceIndex;
            }
            // The entry returned is the preview when it held data and the nearest-frame result
            // otherwise.
            return DataMap[placeIndex];
        }

        ArchiveChannelsSyncResult<FrameRequestDataWithLink> GetLastDataForPlaceIndex(int placeIndex)
        {
            bool? isKeyFrame = null;
            // This uses GetFirstFrame, and CheckAndTakeNextDataForPlaceIndex compares its
            // timestamp with the picked frame.
            using (var frame = _archiveProvidersMap[placeIndex].GetFirstFrame())
            {
                if (frame == null) isKeyFrame = false;
                else if (frame.FrameType == FrameTypes.Picture)
                    isKeyFrame = frame.IsEndOfArchive;
                return new ArchiveChannelsSyncResult<FrameRequestDataWithLink>(placeIndex, frame, isKeyFrame);
            }
        }

        bool IsPlayForward(int placeIndex)
        {
            // The direction is taken from whether the provider reports having frames.
            return _archiveProvidersMap[placeIndex].HasFrames();
        }

        ArchiveChannelsSyncResult<FrameRequestDataWithLink> CreateDataWithDependencyForPlaceIndex(
            ArchiveChannelsSyncResult<FrameRequestDataWithLink> dataForPlaceIndex, int placeIndex)
        {
            // A provider that does not cache gets the input back unchanged.
            if (!(_archiveProvidersMap[placeIndex] is CachingArchiveProvider provider))
                return dataForPlaceIndex;
            bool? isKeyFrame = null;
            // The dependent frame is rebuilt from the picked data, so the new result holds a new
            // frame instead of the original one.
            using (var frame = provider.DeserializeIFrame(dataForPlaceIndex.Data))
            {
                if (frame == null) isKeyFrame = false;
                else if (frame.FrameType == FrameTypes.Picture)
                    isKeyFrame = frame.IsEndOfArchive;
                return new ArchiveChannelsSyncResult<FrameRequestDataWithLink>(placeIndex, frame, isKeyFrame);
            }
        }
    }
}
