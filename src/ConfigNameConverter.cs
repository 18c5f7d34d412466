/*
 * Turns ids and enum values into readable names through Try methods that share one contract: true
 * means a name was produced, and every false return leaves the out value empty. Channel, user,
 * server, video analyst zone and archive mark category lookups read the common config from the
 * injected reader again on each call and return false when it does not exist. Event, event
 * processor and analyst names come from the plugin host's tables, and enum values map to localized
 * strings. The two predefined id properties must be set before the zone lookup that relies on them
 * is called.
 */
using System;
using System.Linq;

using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

using Localization;
using static Localization.Strings;

public class ConfigNameConverter : IToStringConverter
{
    /// <summary>
    /// Read only by TryConvertToVideoAnalystZoneNameWithPredifiendChannelId; Guid.Empty counts as
    /// unset there.
    /// </summary>
    private Guid _predefinedChannelId;

    public Guid PredefinedChannelId
    {
        get { return _predefinedChannelId; }
        set { _predefinedChannelId = value; }
    }


    /// <summary>
    /// Paired with PredefinedChannelId; both must be non-empty for the predefined zone lookup.
    /// </summary>
    private Guid _predefinedEventId;

    public Guid PredefinedEventId
    {
        get { return _predefinedEventId; }
        set { _predefinedEventId = value; }
    }

    /// <summary>
    /// Source of the common config; lookups fetch it per call instead of caching it, so each call
    /// sees the reader's current config.
    /// </summary>
    private readonly ICommonConfigReader _commonConfigReader;

    public ConfigNameConverter(ICommonConfigReader commonConfigReader)
    {
        _commonConfigReader = commonConfigReader;
    }

    /// <summary>
    /// Linear search over SecChannels where the first matching id wins; a channel with a null name
    /// still counts as found and yields an empty string with true.
    /// </summary>
    public bool TryConvertToChannelName(Guid channelId, out string result)
    {
        result = string.Empty;

        // The config is fetched first and ConfigExists is checked afterwards; when it is false the
        // channel list is never touched.
        var config = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        foreach (var channel in config.ChannelsConfig.SecChannels)
        {
            if (channel.Id.Equals(channelId))
            {
                result = channel.Name ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Searches the plugin host's event descriptions by key and returns the GUIName of the first
    /// match.
    /// </summary>
    public bool TryConvertToEventName(Guid eventId, out string result)
    {
        result = string.Empty;

        foreach (var pair in ApplicationHost.PluginHost.EventDescriptions)
        {
            if (pair.Key.Equals(eventId))
            {
                result = pair.Value.GUIName ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Plain event processors are searched before the configurator map, so an id present in both
    /// gets its name from EventProcessors.
    /// </summary>
    public bool TryConvertToEventProcessorName(Guid eventProcessorId, out string result)
    {
        result = string.Empty;

        foreach (var pair in ApplicationHost.PluginHost.EventProcessors)
        {
            if (pair.Key.Equals(eventProcessorId))
            {
                result = pair.Value.Name ?? string.Empty;
                return true;
            }
        }

        foreach (var pair in ApplicationHost.PluginHost.EventProcessorConfiguratorMap)
        {
            if (!pair.Key.Equals(eventProcessorId))
                continue;
            result = pair.Value.Name ?? string.Empty;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Receiver analysts are checked before emitter analysts, so an id registered as both takes the
    /// receiver name.
    /// </summary>
    public bool TryConvertToAnalystName(Guid analystId, out string result)
    {
        result = string.Empty;

        foreach (var pair in ApplicationHost.PluginHost.ReceiverAnalystsConfiguratorMap)
        {
            if (pair.Key.Equals(analystId))
            {
                result = pair.Value.Name ?? string.Empty;
                return true;
            }
        }

        foreach (var pair in ApplicationHost.PluginHost.EmitterAnalystsConfiguratorMap)
        {
            if (pair.Key.Equals(analystId))
            {
                result = pair.Value.Name ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A non-empty external username is returned as is, without reading the config, and userId is
    /// ignored in that case.
    /// </summary>
    public bool TryConvertToUserName(Guid userId, string externalUsername, out string result)
    {
        if (!string.IsNullOrEmpty(externalUsername))
        {
            result = externalUsername;
            return true;
        }

        result = string.Empty;
        var config = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        foreach (var userInfo in config.GetAllUsersInfo())
        {
            if (userInfo.Key.Equals(userId))
            {
                result = userInfo.Value.DisplayName ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Always returns true, even when no flag matches and the result is empty. Every defined enum
    /// value whose bits are all set in the input contributes its lower-cased translated name, in
    /// enum value order, joined by ", "; for an input A|B the result is "a, b". A member whose
    /// value is 0 matches any input, because HasFlag of zero is true.
    /// </summary>
    public bool TryConvertToChannelStreamTypeName(ChannelStreamTypes channelStreamType, out string result)
    {
        result = string.Empty;

        foreach (ChannelStreamTypes streamType in Enum.GetValues(typeof(ChannelStreamTypes)))
            if (channelStreamType.HasFlag(streamType))
            {
                if (result.Length > 0)
                    result = result + @", ";
                var localizationKey = ChannelStreamTypeNames.GetLocalizationKey(streamType);
                result = result + LocalizationManager.Instance.Translate(localizationKey).ToLower();
            }
        return true;
    }

    public bool TryConvertToVideoAnalystZoneName(Guid videoAnalystZoneId, Guid ownerChannelId, Guid ownerEventTypeId, out string zoneName)
    {
        zoneName = string.Empty;
        var serverConfig = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        // An owner channel equal to CoreEvent.SystemEventId stops the lookup with false before any
        // event tables are read.
        if (ownerChannelId == CoreEvent.SystemEventId)
            return false;

        EventDescription eventDescription;
        // The owner event type must be described in the plugin host; its fields decide which
        // analyst's zones are searched.
        if (!ApplicationHost.PluginHost.EventDescriptions.TryGetValue(ownerEventTypeId, out eventDescription))
            return false;

        var analystId = Guid.Empty;
        // Holds a non-empty list only when the analyst was chosen through the general-zones path;
        // otherwise it stays empty or holds the last empty result.
        var generalZones = new System.Collections.Generic.List<VideoAnalystZone>();
        // Fields are walked in order, and the first one that yields an analyst ends the walk. A
        // non-empty GuidDescriptionForVideoAnalystGuid is taken at once. Otherwise the field's
        // general-zone analysts are tried, and the first that has at least one general zone on the
        // channel is chosen.
        foreach (var field in eventDescription.FieldsDescription)
        {
            var descriptionAnalystId = field.Value.GuidDescriptionForVideoAnalystGuid;
            if (descriptionAnalystId != Guid.Empty)
            {
                analystId = descriptionAnalystId;
                break;
            }

            if (field.Value.VideoAnalystIdWithGeneralZones == null) continue;

            foreach (var generalAnalystId in field.Value.VideoAnalystIdWithGeneralZones)
            {
                generalZones = CommonConfigExtension.GetVideoAnalystGeneralZones(serverConfig, ownerChannelId, generalAnalystId);
                if (generalZones.Count <= 0) continue;

                analystId = generalAnalystId;
                break;
            }
            if (analystId != Guid.Empty)
                break;
        }

        if (analystId == Guid.Empty)
            return false;


        // General zones are appended after the analyst's own zones, and Find returns the first id
        // match, so an own zone wins over a general zone with the same id.
        var zones = CommonConfigExtension.GetVideoAnalystZones(serverConfig, ownerChannelId, analystId);
        zones.AddRange(generalZones);

        var zone = zones.Find(z => z.Id == videoAnalystZoneId);
        if (zone == null) return false;

        zoneName = zone.Name ?? string.Empty;

        return true;
    }

    /// <summary>
    /// Unlike the other Try methods, this throws GardalorException instead of returning false when
    /// either predefined id is Guid.Empty.
    /// </summary>
    public bool TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(Guid videoAnalystZoneId, out string zoneName)
    {
        if (PredefinedChannelId == Guid.Empty || PredefinedEventId == Guid.Empty)
            throw new GardalorException(@"There is no pre-installed channel ID or event identifier.");

        return TryConvertToVideoAnalystZoneName(videoAnalystZoneId, PredefinedChannelId, PredefinedEventId, out zoneName);
    }

    public bool TryConvertToServerName(Guid serverId, out string result)
    {
        result = string.Empty;

        var serverConfig = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        // A null or empty name counts as not found, and a null is normalized to an empty string
        // before returning false.
        result = serverConfig.GetServerName(serverId);
        if (string.IsNullOrEmpty(result))
        {
            result = result ?? string.Empty;
            return false;
        }

        return true;
    }

    public bool TryConvertToServerIp(Guid serverId, out string result)
    {
        result = string.Empty;

        var serverConfig = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        // An unknown server id returns false; otherwise the server's Ip is passed through
        // unchanged.
        var server = serverConfig.GetServerOrNull(serverId);
        if (server == null)
            return false;

        result = server.Ip;
        return true;
    }

    /// <summary>
    /// Both lookups must succeed; the IP is not looked up when the name fails, and the result has
    /// the form "name (ip)".
    /// </summary>
    public bool TryConvertToServerNameWithIp(Guid serverId, out string result)
    {
        result = string.Empty;
        if (TryConvertToServerName(serverId, out string serverName)
            && TryConvertToServerIp(serverId, out string ip))
        {
            result = $"{serverName} ({ip})";
            return true;
        }

        return false;
    }

    public bool TryConverToSubSystemName(SubSystemTypes subSystemType, out string result)
    {
        switch (subSystemType)
        {
            case SubSystemTypes.CoreSystem:
                result = Localization.Strings.UnifiedLog.EventDescriptions.CoreSubSystemDescription;
                return true;
            case SubSystemTypes.ArchiveSystem:
                result = Localization.Strings.UnifiedLog.EventDescriptions.ArchiveSubSystemDescription;
                return true;
            // Client is a known value that maps to an empty name with true, unlike unlisted
            // values, which return false.
            case SubSystemTypes.Client:
                result = string.Empty;
                return true;
            default:
                result = string.Empty;
                return false;
        }
    }

    public bool TryConvertToEventInitiatorTypeName(EventInitiatorTypes eventInitiatorTypes, out string result)
    {
        switch (eventInitiatorTypes)
        {
            case EventInitiatorTypes.System:
                result = UnifiedLog.SystemEventInitiatorName;
                return true;
            // Client and Analyst initiators share the user initiator name.
            case EventInitiatorTypes.Client:
            case EventInitiatorTypes.Analyst:
                result = UnifiedLog.UserEventInitiatorName;
                return true;
            case EventInitiatorTypes.Scenario:
                result = UnifiedLog.ScenaryEventInitiatorName;
                return true;
            case EventInitiatorTypes.Scheduler:
                result = UnifiedLog.SchedulerEventInitiatorName;
                return true;
            case EventInitiatorTypes.External:
                result = UnifiedLog.ExternalEventInitiatorName;
                return true;
            default:
                result = string.Empty;
                return false;
        }
    }
    /// <summary>
    /// Returns false only when the config does not exist; otherwise it always yields a name.
    /// </summary>
    public bool TryConvertToArchiveMarkName(Guid archiveMarkCategoryId, out string result)
    {
        result = string.Empty;
        var config = _commonConfigReader.GetCommonConfig();
        if (!_commonConfigReader.ConfigExists)
            return false;

        // An unknown category maps to the no-category name; the first category with the id wins.
        var markCategories = config.ArchiveMarkCategories;
        result = markCategories.Any(f => f.Id == archiveMarkCategoryId) ? markCategories.First(f => f.Id == archiveMarkCategoryId).Name : DefaultArchiveMarkCategories.NoCategory.Name;
        return true;
    }
}
