/*
 * Reads the settings of camera built-in analytics from a JSON string on a camera record.
 * ReadBuiltInAnalystSettings is the base: it returns a holder whose settings array is not null
 * even when the JSON is empty, is null, or fails to parse. The two other methods build on it. One
 * reports whether the motion analyst entry is enabled; the other returns the first thermal
 * measurement entry, or a default. Errors are logged, not thrown.
 */
using System;
using System.Linq;
using Gardalor.CameraAnalytics.Settings;
using Gardalor.CameraAnalytics.Temperature;
using Newtonsoft.Json;

namespace ActiveDirectoryAuthentication
{
    public static class CameraAnalystSettingsReader
    {
        /// <summary>
        /// Разбор конфигурации встроенного камерного видеоаналитика
        /// </summary>
        /// <param name="camera">Конфигурация камеры</param>
        public static CameraBuiltInAnalystSettingsHolder ReadBuiltInAnalystSettings(
            GisLogging.CameraSettingsRecord camera)
        {
            // This default, with an empty array, is returned for empty JSON and when
            // deserialization throws.
            CameraBuiltInAnalystSettingsHolder cameraBuiltInAnalystSettingsHolder =
                new CameraBuiltInAnalystSettingsHolder() {
                    CameraBuiltInAnalystsSettings = Array.Empty<BaseCameraBuiltInAnalystSettings>()
                };
            try
            {
                if (string.IsNullOrEmpty(camera.CameraBuiltInAnalystSettingsJson))
                    return cameraBuiltInAnalystSettingsHolder;

                // TypeNameHandling.Auto lets type names embedded in the JSON pick the concrete
                // subclass of each entry; that is how entries can come back as
                // ThermalMeasurementSettings. JSON that deserializes to null falls back to the
                // default holder.
                cameraBuiltInAnalystSettingsHolder =
                    JsonConvert.DeserializeObject<CameraBuiltInAnalystSettingsHolder>(
                        camera.CameraBuiltInAnalystSettingsJson,
                        new JsonSerializerSettings()
                        {
                            TypeNameHandling = TypeNameHandling.Auto
                        }) ?? cameraBuiltInAnalystSettingsHolder;

                // Covers JSON that omits the array or sets it to null.
                if (cameraBuiltInAnalystSettingsHolder.CameraBuiltInAnalystsSettings == null)
                    cameraBuiltInAnalystSettingsHolder.CameraBuiltInAnalystsSettings = 
                        Array.Empty<BaseCameraBuiltInAnalystSettings>();

                return cameraBuiltInAnalystSettingsHolder;
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(ex,
                    "Camera built in analyst settings deserialization error.");
                return cameraBuiltInAnalystSettingsHolder;
            }
        }

        /// <summary>
        /// Определить доступность встроенного в камеру видеоаналитика
        /// </summary>
        /// <param name="camera">Конфигурация камеры</param>
        public static bool IsBuiltInAnalystEnabled(GisLogging.CameraSettingsRecord camera)
        {
            CameraBuiltInAnalystSettingsHolder settingsHolder =
                ReadBuiltInAnalystSettings(camera);

            if (settingsHolder.CameraBuiltInAnalystsSettings == null)
                return false;

            // Only the first entry whose Id equals the motion analyst id is checked. A missing
            // entry gives false.
            BaseCameraBuiltInAnalystSettings settings =
                settingsHolder.CameraBuiltInAnalystsSettings.FirstOrDefault(
                    info => info.Id == GisLogging.BuiltInAnalystIds.MotionAnalystId);

            return settings != null && settings.IsAnalystEnabled;
        }

        /// <summary>
        /// Разбор настроек измерения температуры встроенного камерного видеоаналитика
        /// </summary>
        /// <param name="camera">Конфигурация камеры</param>
        public static ThermalMeasurementSettings ReadThermalMeasurementSettings(
            GisLogging.CameraSettingsRecord camera)
        {
            // The default has a non-null BlackBodySettings, so callers can read it without a null
            // check.
            ThermalMeasurementSettings settings = new ThermalMeasurementSettings()
            {
                BlackBodySettings = new BlackBodySettings()
            };

            try
            {
                if (string.IsNullOrEmpty(camera.CameraBuiltInAnalystSettingsJson))
                    return settings;

                var builtInSettings = ReadBuiltInAnalystSettings(camera);

                // Returns the first thermal entry found. A parse failure inside
                // ReadBuiltInAnalystSettings yields an empty array, which leads to the default
                // below.
                foreach (var s in builtInSettings.CameraBuiltInAnalystsSettings)
                {
                    if (s is ThermalMeasurementSettings thermalSettings)
                        return thermalSettings;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(ex,
                    "Camera thermal settings deserialization error.");
            }

            return settings;
        }
    }
}
