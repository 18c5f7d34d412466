/*
 * Turns an analyst's stored settings bytes into a settings object. The bytes come either from a
 * channel's per-analyst settings map or are passed in directly. The analyst id is looked up in the
 * registry's video, sound and metadata tables to find its value type. An
 * AnalystSettingsCompatibilityAttribute on that type, if present, replaces the default
 * deserializer.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;

public class AnalystSettingsLoader
{
    private readonly Dictionary<Guid, AnalystInfo> _videoAnalysts;
    private readonly Dictionary<Guid, AnalystInfo> _soundAnalysts;
    private readonly Dictionary<Guid, AnalystInfo> _metadataAnalysts;

    public AnalystSettingsLoader()
    {
        _videoAnalysts = AnalystRegistry.Instance.VideoAnalysts;
        _soundAnalysts = AnalystRegistry.Instance.SoundAnalysts;
        _metadataAnalysts = AnalystRegistry.Instance.MetadataAnalysts;
    }

    /// <summary>
    /// Returns null when the channel has no entry for the analyst. Otherwise the stored bytes go
    /// through DeserializeSettings, which also returns null for a null entry.
    /// </summary>
    public object FindAndDeserializeSettingsInChannel(Guid analystId, SecChannel channel)
    {
        byte[] tryFindBytes;
        if (!channel.AnalystsSettings.TryGetValue(analystId, out tryFindBytes))
        {
            return null;
        }
        return DeserializeSettings(analystId, tryFindBytes);
    }


    public object DeserializeSettings(Guid analystId, byte[] settings)
    {
        if (settings == null)
        {
            return null;
        }
        // GetAnalystType throws GardalorException for an id that is in none of the three tables,
        // so an unknown analyst fails here instead of returning null.
        var compatibilityAttribute = Attribute.GetCustomAttribute(GetAnalystType(analystId), typeof(AnalystSettingsCompatibilityAttribute))
            as AnalystSettingsCompatibilityAttribute;
        if (compatibilityAttribute == null)
        {
            return DefaultSettingsSerializer.Deserialize(settings);
        }

        return compatibilityAttribute.DeserializeSettings(settings);
    }

    private Type GetAnalystType(Guid analystId)
    {
        // The tables are searched in the order video, sound, metadata, and the first match wins.
        if (_videoAnalysts.ContainsKey(analystId))
        {
            return _videoAnalysts[analystId].ValueType;
        }
        if (_soundAnalysts.ContainsKey(analystId))
        {
            return _soundAnalysts[analystId].ValueType;
        }
        if (_metadataAnalysts.ContainsKey(analystId))
        {
            return _metadataAnalysts[analystId].ValueType;
        }
        throw new GardalorException(string.Format("Can't find analyst with id '{0}' for deserialize settings", analystId));
    }
}
