using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Search for special events of one type: the channels, categories and time range, the page
    /// (offset and limit, counted from the beginning or from the end of the found events), a text
    /// filter and conditions on the raw event fields.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SpecialEventsSearchParams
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
        private readonly RawQueryOptions _rawQueryOptions;
        private readonly bool _isUtcTime;
        private readonly object _tag;

        public SpecialEventsSearchParams(SelectedItemsStrict<Guid> channels, Guid eventTypeId,
            SelectedItems<EventCategories> categories, DateTime? fromTime, DateTime? toTime, bool isSearchFromBegin,
            int offset, int limit, string text = null, RawQueryOptions rawQueryOptions = null,
            bool isUtcTime = false, object tag = null)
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
            _rawQueryOptions = rawQueryOptions;
            _isUtcTime = isUtcTime;
            _tag = tag;
        }

        /// <summary>
        /// True when the page is counted from the earliest event, false from the latest.
        /// </summary>
        public bool IsSearchFromBegin
        {
            get { return _isSearchFromBegin; }
        }

        /// <summary>
        /// How many events to skip at the end the page is counted from.
        /// </summary>
        public int Offset
        {
            get { return _offset; }
        }

        public int Limit
        {
            get { return _limit; }
        }
    }
}
