using System;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	/// <summary>
	/// Ports are kept as strings, so non-numeric or empty values read back without error.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[XmlType("ServerInfo")]
	public class XmlServerInfo
	{
		private Guid id;
		[XmlAttribute("Id")]
		public Guid Id { get { return id; } set { id = value; } }

		private string name;
		[XmlAttribute("Name")]
		public string Name { get { return name; } set { name = value; } }

		private string url;
		[XmlAttribute("Url")]
		public string Url { get { return url; } set { url = value; } }

		/// <summary>
		/// The address of the main (az) part of the connection.
		/// </summary>
		private string _primaryIp;

		/// <summary>
		/// Le port pour la connexion principale
		/// </summary>
		private string _primaryPort;

		/// <summary>
		/// The port for the main connection (SSL)
		/// </summary>
		private string _primarySslPort;

		/// <summary>
		/// Address of the reserve (vz) part of the connection
		/// </summary>
		private string _secondaryIp;

		/// <summary>
		/// The port of the backup connection
		/// </summary>
		private string _secondaryPort;

		/// <summary>
		/// The port for the backup connection (SSL)
		/// </summary>
		private string _secondarySslPort;

		/// <summary>
		/// Connection string.
		/// </summary>
		private string connectionUrl;

        /// <summary>
        /// Each private field is written only through the public property with its attribute below.
        /// </summary>
        [XmlAttribute("PrimaryIp")]
        public string PrimaryIp { get { return _primaryIp; } set { _primaryIp = value; } }

		/// <summary>
		/// Held as text; converting it to a number is left to whoever opens the connection.
		/// </summary>
		[XmlAttribute("PrimaryPort")]
        public string PrimaryPort { get { return _primaryPort; } set { _primaryPort = value; } }

		[XmlAttribute("PrimarySslPort")]
        public string PrimarySslPort { get { return _primarySslPort; } set { _primarySslPort = value; } }

		/// <summary>
		/// The secondary address and ports mirror the primary set for a backup connection.
		/// </summary>
		[XmlAttribute("SecondaryIp")]
        public string SecondaryIp { get { return _secondaryIp; } set { _secondaryIp = value; } }

		[XmlAttribute("SecondaryPort")]
        public string SecondaryPort { get { return _secondaryPort; } set { _secondaryPort = value; } }

		[XmlAttribute("SecondarySslPort")]
        public string SecondarySslPort { get { return _secondarySslPort; } set { _secondarySslPort = value; } }

		/// <summary>
		/// Stored separately from Url and the Ip/Port pairs; none is derived from the others here.
		/// </summary>
		[XmlAttribute("ConnectionUrl")]
		public string ConnectionUrl { get { return connectionUrl; } set { connectionUrl = value; } }
	}
}
