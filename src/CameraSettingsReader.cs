/*
 * Reads a channel's camera built-in analyst settings from its JSON string and derives two values
 * from them: whether the temperature-receiving analyst is enabled, and which thermal measurement
 * settings apply. Deserialization uses TypeNameHandling.Auto, so the JSON may name concrete types
 * in "$type" properties. Before deserializing, each such name is checked, and it must resolve to a
 * type in the assembly of the base settings class or of the holder class. Any other name makes
 * loading fail. Failures are logged, and the result is then a holder with an empty settings array
 * rather than an exception.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.CameraAnalytics;
using Gardalor.CameraAnalytics.Settings;
using Gardalor.CameraAnalytics.Temperature;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class CameraSettingsReader
{
    public static CameraBuiltInAnalystSettingsHolder LoadCameraBuiltInAnalystSettings(IChannelDescription channel)
    {
        // Default result for empty JSON or any failure, with an empty array so callers can
        // enumerate it without a null check.
        var builtInAnalystSettingsHolder = new CameraBuiltInAnalystSettingsHolder { CameraBuiltInAnalystsSettings = Array.Empty<BaseCameraBuiltInAnalystSettings>() };
        try
        {
            if (string.IsNullOrEmpty(channel.CameraBuiltInAnalystSettingsJson))
            {
                return builtInAnalystSettingsHolder;
            }

            // Runs before deserialization so that no type named in the JSON is created unless it
            // passes the check. Malformed JSON throws here and is handled by the catch below.
            EnsureSettingsTypes(JToken.Parse(channel.CameraBuiltInAnalystSettingsJson));

            // DeserializeObject returns null for a JSON literal null, and the empty default holder
            // is used in that case.
            builtInAnalystSettingsHolder =
                JsonConvert.DeserializeObject<CameraBuiltInAnalystSettingsHolder>(
                    channel.CameraBuiltInAnalystSettingsJson,
                    new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto
                    }) ?? builtInAnalystSettingsHolder;

            if (builtInAnalystSettingsHolder.CameraBuiltInAnalystsSettings == null)
            {
                builtInAnalystSettingsHolder.CameraBuiltInAnalystsSettings = Array.Empty<BaseCameraBuiltInAnalystSettings>();
            }

            return builtInAnalystSettingsHolder;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Camera built in analyst settings deserialization error.");

            return builtInAnalystSettingsHolder;
        }
    }

    /// <summary>
    /// Walks the token and all of its descendants. A non-container token, such as a bare string,
    /// holds no properties and passes. Type.GetType with throwOnError false returns null for names
    /// it cannot resolve, and a non-string "$type" value also yields null. Both cases throw, as
    /// does a resolvable type from another assembly, for example "System.String".
    /// </summary>
    private static void EnsureSettingsTypes(JToken token)
    {
        if (!(token is JContainer container))
        {
            return;
        }

        var settingsAssembly = typeof(BaseCameraBuiltInAnalystSettings).Assembly;
        var holderAssembly = typeof(CameraBuiltInAnalystSettingsHolder).Assembly;

        foreach (var property in container.DescendantsAndSelf().OfType<JProperty>().Where(p => p.Name == "$type"))
        {
            var type = property.Value.Type == JTokenType.String ? Type.GetType((string)property.Value, false) : null;

            if (type == null || (type.Assembly != settingsAssembly && type.Assembly != holderAssembly))
            {
                throw new JsonSerializationException($"Type '{property.Value}' is not a camera built in analyst settings type.");
            }
        }
    }

    /// <summary>
    /// True only when an entry with the temperature analyst id exists and has IsAnalystEnabled set.
    /// A failed load gives an empty array and so false.
    /// </summary>
    public static bool IsTemperatureAnalystEnabled(IChannelDescription channel)
    {
        var analysts = LoadCameraBuiltInAnalystSettings(channel);

        if (analysts.CameraBuiltInAnalystsSettings == null)
        {
            return false;
        }

        var analystSettings = analysts.CameraBuiltInAnalystsSettings.FirstOrDefault(info =>
                info.Id == CameraAnalystsConstants.TemperatureReceivingAnalystGuid);

        return analystSettings != null && analystSettings.IsAnalystEnabled;
    }

    /// <summary>
    /// Returns the first ThermalMeasurementSettings entry found. When there is none, or the JSON is
    /// empty, it returns a new instance with a fresh BlackBodySettings.
    /// </summary>
    public static ThermalMeasurementSettings GetThermalMeasurementSettings(IChannelDescription channel)
    {
        var liveSettings = new ThermalMeasurementSettings { BlackBodySettings = new BlackBodySettings() };
        try
        {
            if (string.IsNullOrEmpty(channel.CameraBuiltInAnalystSettingsJson))
            {
                return liveSettings;
            }

            var allSettings = LoadCameraBuiltInAnalystSettings(channel);

            foreach (var settings in allSettings.CameraBuiltInAnalystsSettings)
            {
                if (settings is ThermalMeasurementSettings settingsTemp)
                {
                    return settingsTemp;
                }
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Camera thermal settings deserialization error.");
        }

        return liveSettings;
    }
}
