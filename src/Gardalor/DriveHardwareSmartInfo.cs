/*
 * These classes are serializable data holders for a drive's S.M.A.R.T. report.
 * DriveHardwareSmartInfo carries identity fields, availability and health flags, a list of
 * SmartInfoAttribute rows and a list of RawSmartInfo query and response records, while
 * DrivePartition separately describes one partition. Every field is marked OptionalField, so data
 * serialized without a field still deserializes and leaves that field at its default of null or
 * false. The types only hold values; nothing here parses, validates or fills them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor
{
	/// <summary>
	/// Describes one partition entirely as text, so Size carries no enforced unit or numeric form,
	/// and IsBoot defaults to false.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class DrivePartition
	{
		[OptionalField]
		private string name;

		[OptionalField]
		private string size;

		[OptionalField]
		private string filesystem;

		[OptionalField]
		private string mountpoint;

		[OptionalField]
		private string uuid;

		[OptionalField]
		private bool isBoot;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public string Filesystem
		{
			get
			{
				return filesystem;
			}
			set
			{
				filesystem = value;
			}
		}

		public string Mountpoint
		{
			get
			{
				return mountpoint;
			}
			set
			{
				mountpoint = value;
			}
		}

		public string Uuid
		{
			get
			{
				return uuid;
			}
			set
			{
				uuid = value;
			}
		}

		public bool IsBoot
		{
			get
			{
				return isBoot;
			}
			set
			{
				isBoot = value;
			}
		}
	}
	/// <summary>
	/// Pairs the text of one query with the list of response lines it produced. IsErrorContain is
	/// stored as given, and RawResponse stays null until it is assigned.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class RawSmartInfo
	{
		[OptionalField]
		private string rawQueryRequest;

		[OptionalField]
		private List<string> rawResponse;

		[OptionalField]
		private bool isErrorContain;

		public string RawQueryRequest
		{
			get
			{
				return rawQueryRequest;
			}
			set
			{
				rawQueryRequest = value;
			}
		}

		public List<string> RawResponse
		{
			get
			{
				return rawResponse;
			}
			set
			{
				rawResponse = value;
			}
		}

		public bool IsErrorContain
		{
			get
			{
				return isErrorContain;
			}
			set
			{
				isErrorContain = value;
			}
		}
	}

	/// <summary>
	/// Holds one attribute row of a S.M.A.R.T. table, with every column kept as an unparsed string,
	/// including the value, worst and raw value. The public names use a Sa prefix while the fields
	/// use sia. Serialization of a [Serializable] class stores the fields, so renaming a field
	/// changes the serialized form.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class SmartInfoAttribute
	{
		[OptionalField]
		private string siaId;

		[OptionalField]
		private string siaName;

		[OptionalField]
		private string siaflag;

		[OptionalField]
		private string siaValue;

		[OptionalField]
		private string siaWorst;

		[OptionalField]
		private string siaType;

		[OptionalField]
		private string siaUpdated;

		[OptionalField]
		private string siaWhenFailed;

		[OptionalField]
		private string siaRawValue;

		public string SaId
		{
			get
			{
				return siaId;
			}
			set
			{
				siaId = value;
			}
		}

		public string SaName
		{
			get
			{
				return siaName;
			}
			set
			{
				siaName = value;
			}
		}

		public string SaFlag
		{
			get
			{
				return siaflag;
			}
			set
			{
				siaflag = value;
			}
		}

		public string SaValue
		{
			get
			{
				return siaValue;
			}
			set
			{
				siaValue = value;
			}
		}

		public string SaWorst
		{
			get
			{
				return siaWorst;
			}
			set
			{
				siaWorst = value;
			}
		}

		public string SaType
		{
			get
			{
				return siaType;
			}
			set
			{
				siaType = value;
			}
		}

		public string SaUpdated
		{
			get
			{
				return siaUpdated;
			}
			set
			{
				siaUpdated = value;
			}
		}

		public string SaWhenFailed
		{
			get
			{
				return siaWhenFailed;
			}
			set
			{
				siaWhenFailed = value;
			}
		}

		public string SaRawValue
		{
			get
			{
				return siaRawValue;
			}
			set
			{
				siaRawValue = value;
			}
		}
	}

	/// <summary>
	/// Gathers one drive's identity, S.M.A.R.T. status flags and attribute list; both lists are
	/// null until they are set.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class DriveHardwareSmartInfo
	{
		[OptionalField]
		private bool keepRawSmartInfo;

		[OptionalField]
		private List<RawSmartInfo> _currentRawSmartInfo;

		[OptionalField]
		private string relatedHardDiskPartitionsMounPoint;

		[OptionalField]
		private string modelFamily;

		[OptionalField]
		private string model;

		[OptionalField]
		private string serialNumber;

		[OptionalField]
		private string firmwareVersion;

		[OptionalField]
		private bool isSMARTAvaliable;

		[OptionalField]
		private bool isSMARTEnabled;

		/// <summary>
		/// Read through SMARTSelfTestResultPassed, which drops the Is prefix. False is also the
		/// default when no result was ever set, so use IsDriveCorrect to tell the unknown case
		/// apart.
		/// </summary>
		[OptionalField]
		private bool isSMARTSelfTestResultPassed;

		[OptionalField]
		private bool isSmartAttributesAvaliable;

		[OptionalField]
		private List<SmartInfoAttribute> _smartInfoAttributes;

		/// <summary>
		/// Gives a tri-state health verdict: the self-test result when S.M.A.R.T. is both available
		/// and enabled, and otherwise null for unknown. For example, available true and enabled
		/// false gives null even if the self-test flag is true.
		/// </summary>
		public bool? IsDriveCorrect
		{
			get
			{
				if (IsSMARTAvaliable && IsSMARTEnabled)
				{
					return SMARTSelfTestResultPassed;
				}
				return null;
			}
		}

		public bool KeepRawSmartInfo
		{
			get
			{
				return keepRawSmartInfo;
			}
			set
			{
				keepRawSmartInfo = value;
			}
		}

		public List<RawSmartInfo> CurrentRawSmartInfo
		{
			get
			{
				return _currentRawSmartInfo;
			}
			set
			{
				_currentRawSmartInfo = value;
			}
		}

		public string RelatedHardDiskPartitionsMounPoint
		{
			get
			{
				return relatedHardDiskPartitionsMounPoint;
			}
			set
			{
				relatedHardDiskPartitionsMounPoint = value;
			}
		}

		public string ModelFamily
		{
			get
			{
				return modelFamily;
			}
			set
			{
				modelFamily = value;
			}
		}

		public string Model
		{
			get
			{
				return model;
			}
			set
			{
				model = value;
			}
		}

		public string SerialNumber
		{
			get
			{
				return serialNumber;
			}
			set
			{
				serialNumber = value;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return firmwareVersion;
			}
			set
			{
				firmwareVersion = value;
			}
		}

		public bool IsSMARTAvaliable
		{
			get
			{
				return isSMARTAvaliable;
			}
			set
			{
				isSMARTAvaliable = value;
			}
		}

		public bool IsSMARTEnabled
		{
			get
			{
				return isSMARTEnabled;
			}
			set
			{
				isSMARTEnabled = value;
			}
		}

		public bool SMARTSelfTestResultPassed
		{
			get
			{
				return isSMARTSelfTestResultPassed;
			}
			set
			{
				isSMARTSelfTestResultPassed = value;
			}
		}

		public bool IsSmartAttributesAvaliable
		{
			get
			{
				return isSmartAttributesAvaliable;
			}
			set
			{
				isSmartAttributesAvaliable = value;
			}
		}

		public List<SmartInfoAttribute> SmartInfoAttributes
		{
			get
			{
				return _smartInfoAttributes;
			}
			set
			{
				_smartInfoAttributes = value;
			}
		}
	}
}
