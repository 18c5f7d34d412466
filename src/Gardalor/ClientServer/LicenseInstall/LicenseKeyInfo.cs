/*
 * Holds an immutable description of one license key: its type, id, activation state, update
 * counter, vendor, and empty-key and network-key flags. These are set only through the
 * constructors and read through getters. The short constructor fills in defaults, and
 * EmptySoftLicense builds a ready-made soft-key placeholder.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.LicenseInstall
{
	[Serializable]
	[GardalorSerializable]
	public class LicenseKeyInfo
	{
		/// <summary>
		/// OptionalField on each field lets serialized data that lacks the field still deserialize,
		/// with the field left at its type default.
		/// </summary>
		[OptionalField]
		private readonly LicenseKeyTypes _licenseKeyType;
		[OptionalField]
		private readonly string _id;
		[OptionalField]
		private readonly bool _isActivated;
		[OptionalField]
		private readonly string _keyUpdateCounter;
		[OptionalField]
		private readonly LicenseKeyVendor _licenseKeyVendor;
		[OptionalField]
		private readonly bool _isEmptyKey;
		[OptionalField]
		private readonly bool _isNetworkKey;

		/// <summary>
		/// Defaults are an empty update counter, LicenseKeyVendor.Vendor1, and false for both the
		/// empty-key and the network-key flags.
		/// </summary>
		public LicenseKeyInfo(LicenseKeyTypes licenseKeyType, string id, bool isActivated)
			: this(licenseKeyType, id, isActivated, String.Empty, LicenseKeyVendor.Vendor1, false, false)
		{ }

		public LicenseKeyInfo(LicenseKeyTypes licenseKeyType, string id, bool isActivated,
			string keyUpdateCounter, LicenseKeyVendor licenseKeyVendor, bool isEmptyKey, bool isNetworkKey)
		{
			_licenseKeyType = licenseKeyType;
			_id = id;
			_isActivated = isActivated;
			_keyUpdateCounter = keyUpdateCounter;
			_licenseKeyVendor = licenseKeyVendor;
			_isEmptyKey = isEmptyKey;
			_isNetworkKey = isNetworkKey;
		}

		/// <summary>
		/// Returns a new instance on every read: not activated, using Vendor2, and flagged as an
		/// empty key.
		/// </summary>
		public static LicenseKeyInfo EmptySoftLicense
		{
			get
			{
				return new LicenseKeyInfo(LicenseKeyTypes.Soft, String.Empty, false,
					String.Empty, LicenseKeyVendor.Vendor2, true, false);
			}
		}

		public LicenseKeyTypes LicenseKeyType
		{
			get
			{
				return _licenseKeyType;
			}
		}

		public string Id
		{
			get
			{
				return _id;
			}
		}

		public bool IsActivated
		{
			get
			{
				return _isActivated;
			}
		}

		public string KeyUpdateCounter
		{
			get
			{
				return _keyUpdateCounter;
			}
		}

		public LicenseKeyVendor LicenseKeyVendor
		{
			get
			{
				return _licenseKeyVendor;
			}
		}

		public bool IsEmptyKey
		{
			get
			{
				return _isEmptyKey;
			}
		}

		public bool IsNetworkKey
		{
			get
			{
				return _isNetworkKey;
			}
		}
	}
}
