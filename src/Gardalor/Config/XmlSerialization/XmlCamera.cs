/*
 * Describes a camera catalogue as a two-level tree: the root holds manufacturers, and each
 * manufacturer holds named models keyed by a Guid. XmlSerializer writes each list inside a
 * wrapping element, and names and ids as attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[GardalorSerializable]
	[XmlType("Cameras")]
	public class XmlCameras
	{
		[XmlArray("Manufacturers")]
		public List<XmlManufacturer> Manufacturers { get { return manufacturers; } set { manufacturers = value; } }
		/// <summary>
		/// Starts as an empty list, so a new instance returns an empty list rather than null until
		/// null is assigned.
		/// </summary>
		private List<XmlManufacturer> manufacturers = new List<XmlManufacturer>();
	}

	[Serializable]
	[GardalorSerializable]
	[XmlType("Manufacturer")]
	public class XmlManufacturer
	{
		private string name;
		[XmlAttribute("Name")]
		public string Name { get { return name; } set { name = value; } }

		[XmlArray("Models")]
		public List<XmlCameraModel> Models { get { return models; } set { models = value; } }
		/// <summary>
		/// Also starts empty, like the manufacturer list, so code can add models to a new
		/// manufacturer without creating a list first.
		/// </summary>
		private List<XmlCameraModel> models = new List<XmlCameraModel>();
	}

	[Serializable]
	[GardalorSerializable]
	[XmlType("Model")]
	public class XmlCameraModel
	{
		private Guid id;
		[XmlAttribute("Id")]
		public Guid Id { get { return id; } set { id = value; } }

		private string name;
		[XmlAttribute("Name")]
		public string Name { get { return name; } set { name = value; } }
	}
}
