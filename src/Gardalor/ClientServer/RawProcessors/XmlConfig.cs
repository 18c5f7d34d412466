using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gardalor.Config;

namespace Gardalor.ClientServer.RawProcessors
{
    /// <summary>
    /// XmlSerializer writes this type as "Configuration", so the wire name comes from TypeName, not
    /// the class name. Changing either the TypeName or any attribute or element name breaks
    /// exchange with peers that use the current names.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Configuration")]
    public class XmlConfig
    {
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

        /// <summary>
        /// Written as an xs:dateTime attribute; the DateTimeKind of the value decides whether an
        /// offset is written.
        /// </summary>
        [XmlAttribute("Timestamp")]
        public DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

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

        [XmlElement("RootSecurityObject")]
        public XmlSecObjectInfo RootSecObject { get; set; }

        /// <summary>
        /// Members with no Xml attribute are written as child elements named after the property, so
        /// renaming one of them changes the XML.
        /// </summary>
        public UserGroup UserGroup { get; set; }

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

        private Guid id;
        private Guid senderId;
        private int revNum;
        private DateTime timestamp;
        private int xmlProtocolVersion;
        private string serverVersion;
        private string productType;
        private List<XmlServerInfo> servers;
        private List<XmlChannelInfo> channels;
        private UserGroup _userGroup;
        private XmlMobileServerInfo mobileServerInfo;
        private XmlRtspServerInfo _rtspServerInfo;
        private MobileDevicesCapabilities _mobileDevicesCapabilities;
    }

    [Serializable]
    [XmlType(TypeName = "SecObjectInfo")]
    public class XmlSecObjectInfo
    {
        /// <summary>
        /// Recursive tree under RootSecurityObject. A null list is left out of the XML, while an
        /// empty list is written as an empty element.
        /// </summary>
        [XmlArray("ChildSecurityObjects")]
        public List<XmlSecObjectInfo> ChildSecObjects;

        /// <summary>
        /// Each Guid is written as a ChannelId item.
        /// </summary>
        [XmlArrayItem(ElementName = "ChannelId", Type = typeof (Guid))]
        [XmlArray("ChildChannels")]
        public List<Guid> ChildChannels;

        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private Guid _id;
        private string _name;
    }
}
