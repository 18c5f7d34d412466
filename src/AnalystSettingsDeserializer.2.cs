/*
 * Finds an analyst's stored settings bytes and turns them back into an object.
 * FindAndDeserializeSettingsInChannel reads the bytes from a channel's AnalystsSettings map and
 * passes them to DeserializeSettingsForAnalyst. That method looks up the analyst's settings value
 * type in three registry maps. If the type carries AnalystSettingsCompatibilityAttribute, the
 * attribute decodes the bytes; otherwise BinarySerializer.DecodeBinary does.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;

public class AnalystSettingsDeserializer
{
    /// <summary>
    /// The three maps are taken once from AnalystSettingsRegistry.Instance in the constructor and
    /// are only read afterwards.
    /// </summary>
    private readonly Dictionary<Guid, FieldBinding> settingsInGlobal;
    private readonly Dictionary<Guid, FieldBinding> settingsInSecGlobal;
    private readonly Dictionary<Guid, FieldBinding> settingsInSecChan;

    public AnalystSettingsDeserializer()
    {
        settingsInGlobal = AnalystSettingsRegistry.Instance.GlobalAnalystsDescription;
        settingsInSecGlobal = AnalystSettingsRegistry.Instance.SecGlobalAnalystsDescription;
        settingsInSecChan = AnalystSettingsRegistry.Instance.SecChannelAnalystsDescription;
    }

    public object FindAndDeserializeSettingsInChannel(Guid analystId, SecChannel channel)
    {
        byte[] settings;

        // A channel with no entry for the analyst returns null rather than throwing, so callers
        // get null for both a missing entry and null bytes.
        if (!channel.AnalystsSettings.TryGetValue(analystId, out settings))
        {
            return null;
        }

        return DeserializeSettingsForAnalyst(analystId, settings);
    }

    public object DeserializeSettingsForAnalyst(Guid analystId, byte[] settings)
    {
        if (settings == null) return null;

        // An id in none of the three registries throws GardalorException. Null settings return
        // before this lookup.
        var type = GetTypeOfAnalyst(analystId);
        var framesAttributes = Attribute.GetCustomAttribute(type,
            typeof(AnalystSettingsCompatibilityAttribute)) as AnalystSettingsCompatibilityAttribute;

        // The attribute is read from the settings value type, not from the analyst, so every
        // analyst sharing that type decodes the same way.
        if (framesAttributes == null)
        {
            return BinarySerializer.DecodeBinary(settings);
        }
        else
        {
            return framesAttributes.DeserializeSettings(settings);
        }
    }

    private Type GetTypeOfAnalyst(Guid analystId)
    {
        // Order matters only if an id appears in more than one map: the global map wins, then
        // sec-global, then sec-channel.
        if (settingsInGlobal.ContainsKey(analystId))
        {
            return settingsInGlobal[analystId].ValueType;
        }
        else if (settingsInSecGlobal.ContainsKey(analystId))
        {
            return settingsInSecGlobal[analystId].ValueType;
        }
        else if (settingsInSecChan.ContainsKey(analystId))
        {
            return settingsInSecChan[analystId].ValueType;
        }
        else
        {
            throw new GardalorException(
                string.Format("Can't find analyst with id '{0}' for deserialize settings", analystId));
        }
    }
}
