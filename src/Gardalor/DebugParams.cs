/*
 * Holds grouped debug settings as a process-wide singleton, loaded lazily from DebugParams.xml in
 * the executable's directory. The first read of Instance deserializes that file. If the file is
 * absent or reading fails, a default instance with every group freshly constructed is used
 * instead. SerializeToFile writes the same file through TransactionalFile and logs failures rather
 * than throwing them.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace Gardalor
{
    [Serializable]
    [GardalorSerializable]
    public class DebugParams
    {
        public DebugVisualizationParams DebugVisualizationParams { get; set; }
        public DebugServerParams DebugServerParams { get; set; }
        public DebugLoggerParams DebugLoggerParams { get; set; }
        public DebugArchiveCachingParams DebugArchiveCachingParams { get; set; }
        public DebugSmartAssistantParams DebugSmartAssistantParams { get; set; }
        public DebugMobilePushParams DebugMobilePushParams { get; set; }
        public DebugServicesParams DebugServicesParams { get; set; }

        /// <summary>
        /// Creating every group here gives non-null defaults for any group element missing from the
        /// XML, since XmlSerializer runs this constructor before setting the properties it finds.
        /// </summary>
        public DebugParams()
        {
            DebugVisualizationParams = new DebugVisualizationParams();
            DebugServerParams = new DebugServerParams();
            DebugLoggerParams = new DebugLoggerParams();
            DebugArchiveCachingParams = new DebugArchiveCachingParams();
            DebugSmartAssistantParams = new DebugSmartAssistantParams();
            DebugMobilePushParams = new DebugMobilePushParams();
            DebugServicesParams = new DebugServicesParams();
        }

        /// <summary>
        /// PublicationOnly lets concurrent first callers each run ReadDebugParams, but only one
        /// result is published and all threads then see that same instance.
        /// </summary>
        private static readonly Lazy<DebugParams> LazyInstance =
            new Lazy<DebugParams>(ReadDebugParams, LazyThreadSafetyMode.PublicationOnly);

        private static DebugParams ReadDebugParams()
        {
            return DeserializeFromFile() ?? new DebugParams();
        }

        public static DebugParams Instance
        {
            get
            {
                return LazyInstance.Value;
            }
        }

        /// <summary>
        /// Returns null both when the file does not exist and when reading or deserializing throws,
        /// because the empty catch swallows every exception; ReadDebugParams then falls back to
        /// defaults.
        /// </summary>
        private static DebugParams DeserializeFromFile()
        {
            try
            {
                string fileName = Path.Combine(AppEnvironment.ExecutableDirectory, "DebugParams.xml");
                if (File.Exists(fileName))
                {
                    // The whole file is read into memory first, so the file itself is closed
                    // before deserialization starts.
                    using (MemoryStream sr = new MemoryStream(File.ReadAllBytes(fileName)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DebugParams));
                        return (DebugParams)serializer.Deserialize(sr);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static void SerializeToFile(DebugParams debugParams)
        {
            try
            {
                using (MemoryStream sw = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DebugParams));
                    serializer.Serialize(sw, debugParams);

                    // A false result from the write becomes an exception, so it is logged through
                    // the same catch as serializer errors.
                    if (!TransactionalFile.Write(Path.Combine(AppEnvironment.ExecutableDirectory, "DebugParams.xml"), sw.ToArray()))
                        throw new Exception("serialization exception");
                }
            }
            catch (Exception ex) { LogHost.LogException(ex, "SerializeToFile DebugParams"); }
        }
    }
}
