/*
 * Holds a map position and heading as three floating-point values, which XmlSerializer writes as
 * attributes of one element.
 */
using System;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[XmlType("GeoPosition")]
	[GardalorSerializable]
	public class GeoPosition
	{
		[XmlAttribute("Latitude")]
		public double Latitude { get; set; }

		[XmlAttribute("Longitude")]
		public double Longitude { get; set; }

		[XmlAttribute("Azimuth")]
		public double Azimuth { get; set; }
	}
}
