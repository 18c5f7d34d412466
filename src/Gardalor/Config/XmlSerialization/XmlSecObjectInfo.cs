/*
 * Describes a tree of security objects: each has a Guid and a name, nested child objects of the
 * same type, and the Guids of the channels it contains.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[GardalorSerializable]
	[XmlType("SecObjectInfo")]
	public class XmlSecObjectInfo
	{
		private Guid _id;
		private string _name;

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

		[XmlArray("ChildSecurityObjects")]
		public List<XmlSecObjectInfo> ChildSecObjects;

		/// <summary>
		/// Each id becomes its own ChannelId element inside ChildChannels.
		/// </summary>
		[XmlArray("ChildChannels")]
		[XmlArrayItem("ChannelId", typeof(Guid))]
		public List<Guid> ChildChannels;
	}
}
