/*
 * Holds the export's time zone id and a map from channel id to time zone id; the parameterless
 * constructor uses the local zone and an empty map.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Archiving.MCM
{
    [Serializable, GardalorSerializable]
    public class McmTimeZoneData
    {
        public McmTimeZoneData(string exportTimeZoneId, Dictionary<Guid, string> timeZoneIdsByChannelIds)
        {
            ExportTimeZoneId = exportTimeZoneId;
            TimeZoneIdsByChannelIds = timeZoneIdsByChannelIds;
        }

        public McmTimeZoneData()
        {
            ExportTimeZoneId = TimeZoneInfo.Local.Id;
            TimeZoneIdsByChannelIds = new Dictionary<Guid, string>();
        }

        public string ExportTimeZoneId { get; set; }

        /// <summary>
        /// Getter-only, so the dictionary instance is fixed after construction though its contents
        /// can change.
        /// </summary>
        public Dictionary<Guid, string> TimeZoneIdsByChannelIds { get; }
    }

}
