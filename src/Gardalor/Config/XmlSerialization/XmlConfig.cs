/*
 * XmlSerializer shape of the whole configuration snapshot, filled by XmlConfigPreparer. The class
 * maps to the XML type name "Configuration"; scalar properties become attributes under the names
 * in their XmlAttribute tags, Servers and Channels become wrapped arrays, RootSecObject is written
 * as a RootSecurityObject element, and untagged object properties become child elements named
 * after the property. Renaming a tag or property changes the XML that readers of this format must
 * parse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Gardalor.Config.XmlSerialization
{
	[XmlType("Configuration")]
	[Serializable]
	[GardalorSerializable]
	public class XmlConfig
	{
		private Guid id;
		private Guid senderId;
		private int revNum;
		private DateTime timestamp;
		private int xmlProtocolVersion;
		private string serverVersion;
		private string productType;
		private List<XmlServerInfo> servers;
		private List<XmlChannelInfo> channels;
		private XmlMobileServerInfo mobileServerInfo;
		private XmlRtspServerInfo _rtspServerInfo;
		private MobileDevicesCapabilities _mobileDevicesCapabilities;
		

		[XmlAttribute("Id")]
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		[XmlAttribute("SenderId")]
		public Guid SenderId
		{
			get { return senderId; }
			set { senderId = value; }
		}

		[XmlAttribute("Revision")]
		public int RevNum
		{
			get { return revNum; }
			set { revNum = value; }
		}

		[XmlAttribute("Timestamp")]
		public DateTime Timestamp
		{
			get { return timestamp; }
			set { timestamp = value; }
		}

		/// <summary>
		/// XmlConfigPreparer sets this to 2.
		/// </summary>
		[XmlAttribute("XMLProtocolVersion")]
		public int XmlProtocolVersion
		{
			get { return xmlProtocolVersion; }
			set { xmlProtocolVersion = value; }
		}

		[XmlAttribute("ServerVersion")]
		public string ServerVersion
		{
			get { return serverVersion; }
			set { serverVersion = value; }
		}

		[XmlAttribute("ProductType")]
		public string ProductType
		{
			get { return productType; }
			set { productType = value; }
		}

		[XmlArray("Servers")]
		public List<XmlServerInfo> Servers
		{
			get { return servers; }
			set { servers = value; }
		}

		[XmlArray("Channels")]
		public List<XmlChannelInfo> Channels
		{
			get { return channels; }
			set { channels = value; }
		}

		/// <summary>
		/// Holds the permission-filtered object tree built by
		/// XmlConfigPreparer.FillRootXmlSecObject.
		/// </summary>
		[XmlElement("RootSecurityObject")]
		public XmlSecObjectInfo RootSecObject { get; set; }

		public XmlUserGroupInfo UserGroup { get; set; }

		public XmlMobileServerInfo MobileServerInfo
		{
			get { return mobileServerInfo; }
			set { mobileServerInfo = value; }
		}

		public XmlRtspServerInfo RtspServerInfo
		{
			get { return _rtspServerInfo; }
			set { _rtspServerInfo = value; }
		}

		public MobileDevicesCapabilities MobileDevicesCapabilities
		{
			get { return _mobileDevicesCapabilities; }
			set { _mobileDevicesCapabilities = value; }
		}

		public XmlGisConfig GisConfig { get; set; }

		/// <summary>
		/// Copied from CommonConfig.ConsiderTimeZones, which also decides whether channel offsets
		/// use per-channel or per-server zones instead of the local one.
		/// </summary>
		[XmlAttribute("UseTimeZones")]
		public bool UseTimeZones { get; set; }
	}
}
