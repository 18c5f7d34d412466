/*
 * Holds settings for a mobile-client server: switches for the server, proxy and push
 * notifications, a port, frame options and named resolution strings, plus a list of gateway
 * resolutions. Every scalar is stored as an attribute of MobileServerInfo, and the list is stored
 * inside a Resolutions element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[GardalorSerializable]
	[XmlType("MobileServerInfo")]
	public class XmlMobileServerInfo
	{
		private bool isEnabled;
		[XmlAttribute("IsEnabled")]
		public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }

		private bool isProxyEnabled;
		[XmlAttribute("IsProxyEnabled")]
		public bool IsProxyEnabled { get { return isProxyEnabled; } set { isProxyEnabled = value; } }

        private bool _isMobilePushEnabled;
        [XmlAttribute("IsMobilePushEnabled")]
        public bool IsMobilePushEnabled { get { return _isMobilePushEnabled; } set { _isMobilePushEnabled = value; } }

        private int port;
		[XmlAttribute("Port")]
		public int Port { get { return port; } set { port = value; } }

		private bool usePFrames;
		[XmlAttribute("UsePFrames")]
		public bool UsePFrames { get { return usePFrames; } set { usePFrames = value; } }

		/// <summary>
		/// Stored as a plain int with no range check.
		/// </summary>
		private int fpsLimit;
		[XmlAttribute("FpsLimit")]
		public int FpsLimit { get { return fpsLimit; } set { fpsLimit = value; } }

		/// <summary>
		/// The three resolutions are free text, and no format is checked here, so whatever string
		/// is set is stored as it is.
		/// </summary>
		private string lowResolution;
		[XmlAttribute("LowResolution")]
		public string LowResolution { get { return lowResolution; } set { lowResolution = value; } }
		private string middleResolution;
		[XmlAttribute("MiddleResolution")]
		public string MiddleResolution { get { return middleResolution; } set { middleResolution = value; } }
		private string highResolution;
		[XmlAttribute("HighResolution")]
		public string HighResolution { get { return highResolution; } set { highResolution = value; } }

		/// <summary>
		/// Starts null, and while it is null it is left out of the XML.
		/// </summary>
		private List<GatewayResolution> resolutions;
		[XmlArray("Resolutions")]
		public List<GatewayResolution> Resolutions { get { return resolutions; } set { resolutions = value; } }
	}
}
