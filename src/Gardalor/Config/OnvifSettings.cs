/*
 * Holds a camera's ONVIF connection details and the resolution and token chosen for each stream
 * type. Some serialized data stores the port as a string and keeps separate main and alternative
 * stream fields. The OnDeserialized hook rebuilds the per-stream dictionaries and the integer port
 * from those members, so readers can rely on StreamResolutions, StreamResolutionTokens and
 * OnvifPort after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class OnvifSettings
    {
        public OnvifDeviceCapabilities DeviceCaps;

        [OptionalField]
        public Dictionary<StreamTypes, OnvifVideoSourceResolution>
            StreamResolutions;

        [OptionalField]
        public Dictionary<StreamTypes, string> StreamResolutionTokens;


        [Obsolete("Используйте StreamResolutions")]
        public OnvifVideoSourceResolution MainStreamResolution;

        [Obsolete("Используйте StreamResolutionTokens")]
        public string MainStreamResolutionToken;

        [Obsolete("Используйте StreamResolutions")]
        public OnvifVideoSourceResolution AlternativeStreamResolution;

        [Obsolete("Используйте StreamResolutionTokens")]
        public string AlternativeStreamResolutionToken;

        /// <summary>
        /// Optional so data written without it still deserializes; it then arrives null and is
        /// rebuilt from Port.
        /// </summary>
        [OptionalField]
        SerializeableField _onvifPort = new SerializeableField(typeof(int), false);

        /// <summary>
        /// Unboxes the stored value, so the field must hold an int.
        /// </summary>
        public int OnvifPort
        {
            get { return (int) _onvifPort.Value; }
            set { _onvifPort.Value = value; }
        }

        [Obsolete("Устарело от 15.11.2013")] public string Port;

        public string MediaPath;


        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (_onvifPort == null)
            {
                _onvifPort = new SerializeableField(typeof (int), false);
                int port;

                // A Port that is missing or not a number, such as "abc", leaves the fresh field's
                // initial value in place.
                if (int.TryParse(Port, out port))
                {
                    _onvifPort.Value = port;
                }
            }

            if (StreamResolutions == null)
            {
                StreamResolutions =
                    new Dictionary<StreamTypes, OnvifVideoSourceResolution>();

                StreamResolutions[StreamTypes.Main] =
                    MainStreamResolution;

                StreamResolutions[StreamTypes.Alternative] =
                    AlternativeStreamResolution;

                // The two extra stream types get explicit null entries so all four keys exist and
                // indexing by any of these StreamTypes values does not throw.
                StreamResolutions[StreamTypes.SecondAlternative] = null;
                StreamResolutions[StreamTypes.ThirdAlternative] = null;
            }

            if (StreamResolutionTokens == null)
            {
                StreamResolutionTokens = new Dictionary<StreamTypes, string>();
                StreamResolutionTokens[StreamTypes.Main] =
                    MainStreamResolutionToken;
                StreamResolutionTokens[StreamTypes.Alternative] =
                    AlternativeStreamResolutionToken;

                StreamResolutionTokens[StreamTypes.SecondAlternative] = null;
                StreamResolutionTokens[StreamTypes.ThirdAlternative] = null;
            }
        }
    }
}
