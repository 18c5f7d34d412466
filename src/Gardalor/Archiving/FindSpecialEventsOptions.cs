using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Query for special events of one type in an archive: the channels, categories and time range,
    /// the page (offset and limit, counted from the beginning or from the end), a text filter, the
    /// archive to search and conditions on the raw event fields. Sent to the server in
    /// SpecialEventsRequest and handed to the archive's FindSpecialEvents.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class FindSpecialEventsOptions
    {
        private readonly SelectedItemsStrict<Guid> _channels;
        private readonly Guid _eventTypeId;
        private readonly SelectedItems<EventCategories> _categories;
        private readonly DateTime? _fromTime;
        private readonly DateTime? _toTime;
        private readonly bool _isSearchFromBegin;
        private readonly int _offset;
        private readonly int _limit;
        private readonly string _text;
        private readonly ArchiveTypes _archiveType;
        private readonly RawQueryOptions _rawQueryOptions;
        private readonly bool _isUtcTime;
        private readonly object _tag;

        public FindSpecialEventsOptions(SelectedItemsStrict<Guid> channels, Guid eventTypeId,
            SelectedItems<EventCategories> categories, DateTime? fromTime, DateTime? toTime, bool isSearchFromBegin,
            int offset, int limit, string text, ArchiveTypes archiveType, RawQueryOptions rawQueryOptions,
            bool isUtcTime, object tag)
        {
            _channels = channels;
            _eventTypeId = eventTypeId;
            _categories = categories;
            _fromTime = fromTime;
            _toTime = toTime;
            _isSearchFromBegin = isSearchFromBegin;
            _offset = offset;
            _limit = limit;
            _text = text;
            _archiveType = archiveType;
            _rawQueryOptions = rawQueryOptions;
            _isUtcTime = isUtcTime;
            _tag = tag;
        }
    }
}
