/*
 * Turns ids and enum values into display strings, such as channel, user, server, event, analyst,
 * zone and mark-category names. Lookups go to the loaded client config through ClientFacade.Config
 * or to the registries on ApplicationHost.Host. Most methods set the out string to empty first,
 * then return false when the config is absent or nothing matches, and turn a null name into an
 * empty string. The event and event-processor ids given to the constructor are read only by the
 * video analyst zone lookup.
 */
using System;
using System.Linq;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Localization;

public class ContentConverter : IContentConverter
{
    /// <summary>
    /// Fixed at construction and read only by TryConvertToVideoAnalystZoneName, which needs them to
    /// pick the event description and the zone set.
    /// </summary>
    private readonly Guid m_eventId;
    private readonly Guid m_eventProcessorId;

    public ContentConverter(Guid eventId, Guid eventProcessorId)
    {
        m_eventId = eventId;
        m_eventProcessorId = eventProcessorId;
    }

    /// <summary>
    /// Scans every channel in the list, and the first one with an equal id supplies the name. A
    /// config that has not loaded gives false with an empty result.
    /// </summary>
    public bool TryConvertToChannelName(Guid channelId, out string result)
    {
        result = string.Empty;

        var config = ClientFacade.Config;

        if (config == null)
        {
            return false;
        }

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
    /// Scans the key/value pairs for an equal key instead of looking the key up directly. A null
    /// GUIName is returned as an empty string with true.
    /// </summary>
    public bool TryConvertToEventName(Guid eventId, out string result)
    {
        result = string.Empty;

        foreach (var eventDescription in ApplicationHost.Host.EventDescriptions)
        {
            if (eventDescription.Key.Equals(eventId))
            {
                result = eventDescription.Value.GUIName ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    public bool TryConvertToEventProcessorName(Guid eventProcessorId, out string result)
    {
        result = string.Empty;

        foreach (var entity in ApplicationHost.Host.EventProcessors)
        {
            if (entity.Key.Equals(eventProcessorId))
            {
                result = entity.Value.Label ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Regular video analysts are searched before the VideoGothroughAnalysts set. When an id is in
    /// both, the label from the first set wins.
    /// </summary>
    public bool TryConvertToAnalystName(Guid analystId, out string result)
    {
        result = string.Empty;

        foreach (var entity in ApplicationHost.Host.VideoAnalysts)
        {
            if (entity.Key.Equals(analystId))
            {
                result = entity.Value.Label ?? string.Empty;
                return true;
            }
        }

        foreach (var entity in ApplicationHost.Host.VideoGothroughAnalysts)
        {
            if (entity.Key.Equals(analystId))
            {
                result = entity.Value.Label ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    public bool TryConvertToUserName(Guid userId, out string result)
    {
        result = string.Empty;

        var config = ClientFacade.Config;

        if (config == null)
        {
            return false;
        }

        foreach (var user in config.Users)
        {
            if (user.Id.Equals(userId))
            {
                result = user.Name ?? string.Empty;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Joins the translated, lower-cased description of every enum member whose flag is set in the
    /// input. For example, a value holding two flags A and B gives "a, b". The method always
    /// returns true, even when no member matches and the result stays empty. A zero-valued member,
    /// if the enum has one, would match any input, because HasFlag with zero is true.
    /// </summary>
    public bool TryConvertToChannelStreamTypeName(ChannelStreamTypes channelStreamType, out string result)
    {
        result = string.Empty;

        foreach (ChannelStreamTypes enumChannelStreamType in Enum.GetValues(typeof(ChannelStreamTypes)))
        {
            if (!channelStreamType.HasFlag(enumChannelStreamType))
            {
                continue;
            }

            // The separator goes in only before the second and later items, so the result never
            // starts or ends with a comma.
            if (result.Length > 0)
            {
                result += ", ";
            }

            // The resource key comes from the member's field description and is translated before
            // being lower-cased. A flag with no description therefore depends on what
            // GetFieldDescription returns.
            string resourceName = AppHelpers.GetFieldDescription(typeof(ChannelStreamTypes), enumChannelStreamType.ToString());
            result += LocalizationManager.Instance.Translate(resourceName).ToLower();
        }

        return true;
    }

    /// <summary>
    /// Needs a loaded config and an event that is not the system event. It then needs an event
    /// description keyed by m_eventProcessorId with a field naming the analyst guid, and finally a
    /// zone with the given id among the zones for m_eventId and that guid. Failing any one of these
    /// steps returns false.
    /// </summary>
    public bool TryConvertToVideoAnalystZoneName(Guid videoAnalystZoneId, out string zoneName)
    {
        zoneName = string.Empty;
        var config = ClientFacade.Config;
        if (config == null)
        {
            return false;
        }

        if (m_eventId == Gardalor.RealTimeFrameProviding.CoreEvent.SystemEventId)
        {
            return false;
        }

        EventDescription eventDescription;
        if (!ApplicationHost.Host.EventDescriptions.TryGetValue(m_eventProcessorId, out eventDescription))
        {
            return false;
        }

        Guid eventFieldForVideoAnalystZone = Guid.Empty;
        // The first field with a non-empty analyst guid is used. If several fields have one, the
        // dictionary's enumeration order decides which.
        foreach (var keyValue in eventDescription.FieldsDescription)
        {
            var guidDescription = keyValue.Value.GuidDescriptionForVideoAnalystGuid;
            if (guidDescription == Guid.Empty)
            {
                continue;
            }

            eventFieldForVideoAnalystZone = guidDescription;
            break;
        }

        if (eventFieldForVideoAnalystZone == Guid.Empty)
        {
            return false;
        }

        // A missing zone leaves zone null, and the method then returns false with an empty name.
        VideoAnalystZone zone = config.GetVideoAnalystZones(m_eventId, eventFieldForVideoAnalystZone).Find(z => z.Id == videoAnalystZoneId);
        if (zone != null)
        {
            zoneName = zone.Name ?? string.Empty;
            return true;
        }

        return false;
    }

    public bool TryConvertToServerName(Guid serverId, out string result)
    {
        result = string.Empty;
        var config = ClientFacade.Config;
        if (config == null)
        {
            return false;
        }

        // A null or empty server name counts as failure. The null case is normalised to empty so
        // callers always get a non-null string.
        result = config.GetServerName(serverId);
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
        var config = ClientFacade.Config;
        if (config == null)
        {
            return false;
        }

        var server = config.GetServerOrNull(serverId);
        if (server == null)
        {
            return false;
        }

        // Ip is copied as it stands, so a found server reports success whatever its Ip holds.
        result = server.Ip;
        return true;
    }

    public bool TryConverToSubSystemName(SubSystemTypes subSystemType, out string result)
    {
        // Analysis maps to an empty description but still returns true, which separates a known
        // subsystem that has no text from an unknown value, which returns false.
        switch (subSystemType)
        {
            case SubSystemTypes.Core:
                result = Strings.UnifiedLog.EventDescriptions.CoreSubSystemDescription;
                return true;
            case SubSystemTypes.Archive:
                result = Strings.UnifiedLog.EventDescriptions.ArchiveSubSystemDescription;
                return true;
            case SubSystemTypes.Analysis:
                result = string.Empty;
                return true;
            default:
                result = string.Empty;
                return false;
        }
    }

    public bool TryConvertToEventInitiatorTypeName(EventInitiatorTypes eventInitiatorTypes, out string result)
    {
        // Each of the five initiator kinds maps to its localized label, and any other value gives
        // false with an empty result.
        switch (eventInitiatorTypes)
        {
            case EventInitiatorTypes.System:
                result = Strings.UnifiedLog.SystemEventInitiatorName;
                return true;
            case EventInitiatorTypes.User:
                result = Strings.UnifiedLog.UserEventInitiatorName;
                return true;
            case EventInitiatorTypes.Scenario:
                result = Strings.UnifiedLog.ScenaryEventInitiatorName;
                return true;
            case EventInitiatorTypes.Scheduler:
                result = Strings.UnifiedLog.SchedulerEventInitiatorName;
                return true;
            case EventInitiatorTypes.External:
                result = Strings.UnifiedLog.ExternalEventInitiatorName;
                return true;
            default:
                result = string.Empty;
                return false;
        }
    }

    public bool TryConvertToArchiveMarkName(Guid archiveMarkCategoryId, out string result)
    {
        result = string.Empty;
        var config = ClientFacade.Config;
        if (config == null)
        {
            return false;
        }

        var allMarks = config.ArchiveMarkCategories;
        // Any is checked before First because First throws when nothing matches, and the first
        // category with the id wins. An unknown id falls back to the default category
        // name, so the method returns true once a config is loaded.
        result = allMarks.Any(x => x.Id == archiveMarkCategoryId)
            ? allMarks.First(x => x.Id == archiveMarkCategoryId).Name
            : DefaultCategoryHost.UnknownMarkCategory.Name;

        return true;
    }
}
