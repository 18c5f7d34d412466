/*
 * Holds the RTSP server's on/off switch, TCP port and MJPEG switch, each written as an attribute
 * of one RtspServerInfo element.
 */
using System;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[XmlType("RtspServerInfo")]
	[GardalorSerializable]
	public class XmlRtspServerInfo
	{
		private bool isEnabled;
		[XmlAttribute("IsEnabled")]
		public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }

		/// <summary>
		/// Kept as an int with no range check, so values outside 0–65535 are stored unchanged.
		/// </summary>
		private int _tcpPort;
		[XmlAttribute("TcpPort")]
		public int TcpPort { get { return _tcpPort; } set { _tcpPort = value; } }

		private bool _isMjpegEnabled;
		[XmlAttribute("IsMjpegEnabled")]
		public bool IsMjpegEnabled { get { return _isMjpegEnabled; } set { _isMjpegEnabled = value; } }
	}
}
