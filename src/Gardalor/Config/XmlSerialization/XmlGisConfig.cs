/*
 * Stores named map locations with coordinates and zoom as a tree: each Location can hold child
 * locations of the same type, nested to any depth.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[XmlType("GisConfig")]
	[GardalorSerializable]
	public class XmlGisConfig
	{
		/// <summary>
		/// Without an XmlArray attribute, the wrapping element takes the property name.
		/// </summary>
		public List<Location> Locations { get; set; }
	}

	[Serializable]
	[GardalorSerializable]
	[XmlType("Location")]
	public class Location
	{
		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlAttribute("Latitude")]
		public double Latitude { get; set; }

		[XmlAttribute("Longitude")]
		public double Longitude { get; set; }

		[XmlAttribute("Zoom")]
		public double Zoom { get; set; }

		public List<Location> ChildLocations { get; set; }
	}
}
