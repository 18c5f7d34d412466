/*
 * Turns an analyst's stored settings bytes back into an object. The channel lookup passes the
 * bytes to DeserializeSettings. That method finds the analyst's registered value type by checking
 * three plugin-host tables in order: analysts, analyst clients, then event processors. It then
 * uses a compatibility attribute on that type if there is one, and the plain binary serializer if
 * not. A legacy type binder goes to either path only when a licence file exists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;

public class AnalystSettingsDeserializer
{
    /// <summary>
    /// The three tables are read from the plugin host once, when this deserializer is created.
    /// </summary>
    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithSettings =
        ApplicationHost.PluginHost.VideoAnalysts;

    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithGeneralSettings =
        ApplicationHost.PluginHost.VideoAnalystClients;

    private readonly Dictionary<Guid, PropertyDescriptorInfo> _analystsWithEvents =
        ApplicationHost.PluginHost.EventProcessors;

    public object FindAndDeserializeSettingsInChannel(Guid analystId, SecChannel channel)
    {
        byte[] rawData;
        // A channel with no stored entry for this analyst gives null, not an exception.
        if (!channel.AnalystsSettings.TryGetValue(analystId, out rawData))
            return null;
        return DeserializeSettings(analystId, rawData);
    }

    public object DeserializeSettings(Guid analystId, byte[] rawData)
    {
        // Null bytes return null before the type lookup, so an unknown id with no data does not
        // throw.
        if (rawData == null)
            return null;
        var settingsCompatibility = Attribute.GetCustomAttribute(
            GetAnalystTypeForSettingsDeserialization(analystId),
            typeof(AnalystSettingsCompatibilityAttribute))
                                        as AnalystSettingsCompatibilityAttribute;
        // Without a licence file the binder stays null, so both paths get a null binder.
        SerializationBinder serializationBinder = null;
        if (AppEnvironment.LicenceFileExists)
            serializationBinder = new LegacyTypeBinder(null);

        if (settingsCompatibility != null)
            return settingsCompatibility.DeserializeSettings(rawData, serializationBinder);
        return BinarySerializer.Deserialize(rawData, serializationBinder);
    }

    /// <summary>
    /// A type registered in more than one table resolves from the first match. An id found in none
    /// of them throws rather than returning null.
    /// </summary>
    private Type GetAnalystTypeForSettingsDeserialization(Guid analystId)
    {
        if (_analystsWithSettings.ContainsKey(analystId))
            return _analystsWithSettings[analystId].ValueType;
        if (_analystsWithGeneralSettings.ContainsKey(analystId))
            return _analystsWithGeneralSettings[analystId].ValueType;
        if (_analystsWithEvents.ContainsKey(analystId))
            return _analystsWithEvents[analystId].ValueType;
        throw new GardalorException(string.Format("Can't find analyst with id '{0}' for deserialize settings",
                                                  analystId));
    }
}
