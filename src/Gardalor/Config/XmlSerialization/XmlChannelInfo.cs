/*
 * Holds one channel's settings for XML storage: identity and text, switches for sound, archiving,
 * access, PTZ and analytics, archive stream settings, streams, user scenarios and a map position.
 * Scalars become attributes of the ChannelInfo element, lists become wrapping elements, and the
 * position becomes a child element. No member checks the values or relates them to each other.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
    [Serializable]
	[GardalorSerializable]
	[XmlType("ChannelInfo")]
	public class XmlChannelInfo
	{
		// основная часть

		private Guid id;
		[XmlAttribute("Id")]
		public Guid Id { get { return id; } set { id = value; } }

		private string name;
		[XmlAttribute("Name")]
		public string Name { get { return name; } set { name = value; } }

		private string description;
		[XmlAttribute("Description")]
		public string Description { get { return description; } set { description = value; } }

		private string deviceInfo;
		[XmlAttribute("DeviceInfo")]
		public string DeviceInfo { get { return deviceInfo; } set { deviceInfo = value; } }

		private Guid attachedToServer;
		/// <summary>
		/// Refers to a server only by its Guid, so the server object itself is not stored here.
		/// </summary>
		[XmlAttribute("AttachedToServer")]
		public Guid AttachedToServer { get { return attachedToServer; } set { attachedToServer = value; } }

		private bool isDisabled;
		[XmlAttribute("IsDisabled")]
		public bool IsDisabled { get { return isDisabled; } set { isDisabled = value; } }

		private bool isSoundOn;
		[XmlAttribute("IsSoundOn")]
		public bool IsSoundOn { get { return isSoundOn; } set { isSoundOn = value; } }

		private bool isArchivingEnabled;
		[XmlAttribute("IsArchivingEnabled")]
		public bool IsArchivingEnabled { get { return isArchivingEnabled; } set { isArchivingEnabled = value; } }

		private bool isSoundArchivingEnabled;
		[XmlAttribute("IsSoundArchivingEnabled")]
		public bool IsSoundArchivingEnabled { get { return isSoundArchivingEnabled; } set { isSoundArchivingEnabled = value; } }

		private bool allowedRealtime;
		[XmlAttribute("AllowedRealtime")]
		public bool AllowedRealtime { get { return allowedRealtime; } set { allowedRealtime = value; } }

		private bool allowedArchive;
		[XmlAttribute("AllowedArchive")]
		public bool AllowedArchive { get { return allowedArchive; } set { allowedArchive = value; } }

		private bool isPtzOn;
		[XmlAttribute("IsPtzOn")]
		public bool IsPtzOn { get { return isPtzOn; } set { isPtzOn = value; } }

		private bool isTransmitSoundOn;
		[XmlAttribute("IsTransmitSoundOn")]
		public bool IsTransmitSoundOn { get { return isTransmitSoundOn; } set { isTransmitSoundOn = value; } }

		private string archiveMode;
		[XmlAttribute("ArchiveMode")]
		public string ArchiveMode { get { return archiveMode; } set { archiveMode = value; } }

		[XmlAttribute("ArchiveStreamType")]
        public string ArchiveStreamType { get; set; }

        /// <summary>
        /// XmlSerializer writes enum values by member name, so renaming a member of
        /// VideoStreamFormats or RotationModes changes the stored text and makes existing documents
        /// unreadable.
        /// </summary>
        [XmlAttribute("ArchiveVideoFormat")]
        public VideoStreamFormats ArchiveVideoFormat { get; set; }

        [XmlAttribute("ArchiveRotationMode")]
        public RotationModes ArchiveRotationMode { get; set; }

        /// <summary>
        /// The XML attribute name differs from the property name, so the stored name stays
        /// IsFaceAnalystEnabled whatever the property is called.
        /// </summary>
        [XmlAttribute("IsFaceAnalystEnabled")]
        public bool IsFaceRecOn { get; set; }

		/// <summary>
		/// Starts null, and a null list is left out of the output rather than written as an empty
		/// element.
		/// </summary>
		private List<XmlStreamInfo> streams;
		[XmlArray("Streams")]
		public List<XmlStreamInfo> Streams { get { return streams; } set { streams = value; } }

		[XmlArray("UserScenarios")]
		public List<XmlUserScenarioInfo> UserScenarios
		{
			get { return _userScenarios; }
			set { _userScenarios = value; }
		}

		/// <summary>
		/// Having no XML attribute, it is written as a child element named GeoPosition, and the
		/// element is omitted when the value is null.
		/// </summary>
		public GeoPosition GeoPosition { get; set; }

	    [XmlAttribute("IsPeopleCountingOn")]
	    public bool IsPeopleCountingOn { get; set; }

	    [XmlAttribute("TimeZoneOffset")]
	    public double TimeZoneOffset { get; set; }

	    private List<XmlUserScenarioInfo> _userScenarios;
    }
}
