/*
 * Holds one user scenario's Guid, its name and whether it needs confirmation, each written as an
 * attribute. XmlSerializer uses the empty constructor, while the other constructor fills all three
 * fields at once.
 */
using System;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[XmlType("XmlUserScenarioInfo")]
    [GardalorSerializable]
	public class XmlUserScenarioInfo
	{
		private Guid _id;
	    private string _name;
	    private bool _needConfirmation;

		public XmlUserScenarioInfo()
		{
		}

		public XmlUserScenarioInfo(Guid id, string name, bool needConfirmation)
		{
			_id = id;
			_name = name;
			_needConfirmation = needConfirmation;
		}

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

		[XmlAttribute("NeedConfirmation")]
		public bool NeedConfirmation
		{
			get { return _needConfirmation; }
			set { _needConfirmation = value; }
		}
	}
}
