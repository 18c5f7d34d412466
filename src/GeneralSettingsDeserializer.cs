/*
 * Turns an analyst's general settings bytes back into an object. It finds the analyst's value type
 * from three plugin-host tables, checked in order: analysts, analyst clients, event processors. It
 * then lets an AnalystGeneralSettingsCompatibilityAttribute on that type do the work, or falls
 * back to the binary serializer.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;

public class GeneralSettingsDeserializer
{
    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithSettings =
        ApplicationHost.PluginHost.VideoAnalysts;

    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithGeneralSettings =
        ApplicationHost.PluginHost.VideoAnalystClients;

    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithEvents =
        ApplicationHost.PluginHost.EventProcessors;

    public object DeserializeGeneralSettings(Guid analystId, byte[] rawData)
    {
        // Null input returns null before any lookup, so an unregistered id with no data does not
        // throw.
        if (rawData == null)
            return null;

        // GetCustomAttribute returns null when the attribute is absent, so the direct cast yields
        // null and the fallback below is taken.
        var settingsCompatibility =
            (AnalystGeneralSettingsCompatibilityAttribute)
            Attribute.GetCustomAttribute(GetAnalystTypeForSettingsDeserialization(analystId),
                                           typeof(AnalystGeneralSettingsCompatibilityAttribute));
        // Neither path here is given a serialization binder, unlike
        // AnalystSettingsDeserializer.DeserializeSettings.
        if (settingsCompatibility == null)
            return BinarySerializer.Deserialize(rawData);
        return settingsCompatibility.DeserializeSettings(rawData);
    }

    /// <summary>
    /// The first table holding the id wins. An id in none of the three throws GardalorException.
    /// </summary>
    private Type GetAnalystTypeForSettingsDeserialization(Guid analystId)
    {
        if (_analystsWithSettings.ContainsKey(analystId))
            return _analystsWithSettings[analystId].ValueType;
        if (_analystsWithGeneralSettings.ContainsKey(analystId))
            return _analystsWithGeneralSettings[analystId].ValueType;
        if (_analystsWithEvents.ContainsKey(analystId))
            return _analystsWithEvents[analystId].ValueType;
        throw new GardalorException(string.Format("Can't find analyst with id '{0}' to deserialize general settings",
                                                  analystId));
    }
}
