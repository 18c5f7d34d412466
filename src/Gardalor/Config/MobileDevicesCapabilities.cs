/*
 * A flat set of on/off flags for mobile client features such as archive, PTZ, HLS, push
 * notifications, profiles, user scenarios, assistant and GIS. The class is marked both for runtime
 * serialization and for XmlSerializer. Every flag defaults to false, and each property maps to a
 * fixed XML element.
 */
using System;
using System.Xml.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    [XmlType(TypeName = "MobileDevicesCapabilities")]
    public class MobileDevicesCapabilities
    {
        private bool _archive;
        private bool _ptz;
        private bool _hls;
        private bool _appleMobilePush;
        private bool _androidMobilePush;
        private bool _profiles;
        private bool _userScenarios;
        private bool _smartAssistant;

        /// <summary>
        /// Element names are set explicitly to match the property names, so renaming a property
        /// leaves the XML document unchanged.
        /// </summary>
        [XmlElement("Archive")]
        public bool Archive
        {
            get { return _archive; }
            set { _archive = value; }
        }

        [XmlElement("Ptz")]
        public bool Ptz
        {
            get { return _ptz; }
            set { _ptz = value; }
        }

        [XmlElement("Hls")]
        public bool Hls
        {
            get { return _hls; }
            set { _hls = value; }
        }

        [XmlElement("AppleMobilePush")]
        public bool AppleMobilePush
        {
            get { return _appleMobilePush; }
            set { _appleMobilePush = value; }
        }

        [XmlElement("AndroidMobilePush")]
        public bool AndroidMobilePush
        {
            get { return _androidMobilePush; }
            set { _androidMobilePush = value; }
        }

        [XmlElement("Profiles")]
        public bool Profiles
        {
            get { return _profiles; }
            set { _profiles = value; }
        }

        [XmlElement("UserScenarios")]
        public bool UserScenarios
        {
            get { return _userScenarios; }
            set { _userScenarios = value; }
        }

        [XmlElement("SmartAssistant")]
        public bool SmartAssistant
        {
            get { return _smartAssistant; }
            set { _smartAssistant = value; }
        }

        /// <summary>
        /// An auto-property, unlike the others, which use named backing fields; in XML it still
        /// appears as Gis.
        /// </summary>
        [XmlElement("Gis")]
        public bool Gis { get; set; }
    }
}
