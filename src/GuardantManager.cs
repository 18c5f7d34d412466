/*
 * Reads a license file, works out which known license format it has, and derives the protection
 * key kind and the number of licensed items from its length. InitializeLicense drives the flow: it
 * resets the static state, checks that the file exists, reads its bytes and passes them to
 * ProcessLicenseData. The format comes from a 16-byte GUID at the end of the file, matched against
 * the Description attributes of LicFileTypes. When no GUID matches, it comes from an exact file
 * length for 19 items. The static fields are written only during InitializeLicense, so the
 * properties return defaults until it has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Gardalor.ClientServer;
using Gardalor.Protection;

public static class GuardantManager
{
	private const int GuardantProductCode = 19;
	public const int LicenseLengthUnits = 19;

	private static bool _IsGuardantPresent;
	public static bool IsGuardantPresent
	{
		get { return _IsGuardantPresent; }
	}

	private static int _MaxLicenseCameraCount;
	public static int RecordCount
	{
		get { return _MaxLicenseCameraCount; }
	}

	public const int GuidLength = 16;

	public const int PercentMax = 100;


	public static bool IsHaspKey
	{
		get { return _protectionKeyType == ProtectionKeyTypes.Hasp; }
	}

	public static bool IsGuardantKey
	{
		get { return _protectionKeyType == ProtectionKeyTypes.Guardant; }
	}

	private static ProtectionKeyTypes _protectionKeyType = ProtectionKeyTypes.Undefinite;

	public static void InitializeLicense()
	{
		// Resetting first means a missing file leaves no values from an earlier run; if
		// ProcessLicenseData throws, the key type may already be set while the count stays 0.
		InitFields();
		_IsGuardantPresent = LicenseCrypto.CheckGuardDiskFileExist(FileNames.LicencePath);
		if (!_IsGuardantPresent) return;
		ProcessLicenseData(ReadLicenseBytes());
	}

	public static byte[] ReadLicenseBytes()
	{
		return LicenseCrypto.ReadLicenseData(FileNames.LicencePath);
	}

	private static void InitFields()
	{
		_IsGuardantPresent = false;
		_MaxLicenseCameraCount = 0;
		_protectionKeyType = ProtectionKeyTypes.Undefinite;
	}

	private static void ProcessLicenseData(byte[] licenseData)
	{
		var fileType = DetectFileType(licenseData);
		_protectionKeyType = GetProtectionKeyType(fileType);
		_MaxLicenseCameraCount = GetMaxLicenseCameraCount(licenseData, fileType);
	}

	public static LicFileTypes DetectFileType(byte[] licenseData)
	{
		var hasMarker = HasMarker(licenseData);
		return hasMarker ? GetLicFileType_ByMarker(licenseData) : GetLicFileTypeBySize(licenseData);
	}

	//новый вариант
	private static bool HasMarker(byte[] licenseData)
	{
		// A file has a marker only when its last 16 bytes form a GUID named by the Description of
		// some LicFileTypes member.
		return GetLicFileType_ByMarker(licenseData) != LicFileTypes.Undefinite;
	}

	private static LicFileTypes GetLicFileType_ByMarker(byte[] licenseData)
	{
		var guid = GetMarker(licenseData);
		return FindFileTypeByGuid(guid);
	}

	//старый вариант
	private static LicFileTypes GetLicFileTypeBySize(byte[] licenseData)
	{
		// Unmarked files must match an exact length for 19 items: 20+19*432-16=8212,
		// 296+19*312-16=6208 or 296+19*60-16=1420 bytes; any other length gives Undefinite.
		if (licenseData.Length == GetSize(LicFileTypes.Guardant, GuardantProductCode))
			return LicFileTypes.Guardant;
		if (licenseData.Length == GetSize(LicFileTypes.HaspBig, LicenseLengthUnits))
			return LicFileTypes.HaspBig;
		if (licenseData.Length == GetSize(LicFileTypes.HaspSmall, LicenseLengthUnits))
			return LicFileTypes.HaspSmall;
		return LicFileTypes.Undefinite;
	}

	private static Guid GetMarker(byte[] bytes)
	{
		var res = new byte[GuidLength];
		// Takes the last 16 bytes; input shorter than 16 bytes makes Array.Copy throw.
		Array.Copy(bytes, bytes.Length - GuidLength, res, 0, GuidLength);
		return new Guid(res);
	}

	private static LicFileTypes FindFileTypeByGuid(Guid guid)
	{
		var fields = new List<FieldInfo>(typeof(LicFileTypes).GetFields());
		// Guid.ToString gives the hyphenated form and the comparison ignores case, so only
		// descriptions written in that form can match.
		var matcher = new DescriptionMatcher(guid.ToString());
		var fieldInfo = fields.Find(matcher.MatchesDescription);
		return fieldInfo == null ? LicFileTypes.Undefinite : (LicFileTypes)fieldInfo.GetRawConstantValue();
	}

	private static ProtectionKeyTypes GetProtectionKeyType(LicFileTypes licFileType)
	{
		switch (licFileType)
		{
			case LicFileTypes.Guardant:
				return ProtectionKeyTypes.Guardant;
			case LicFileTypes.HaspSmall:
			case LicFileTypes.HaspBig:
				return ProtectionKeyTypes.Hasp;
		}
		return ProtectionKeyTypes.Undefinite;
	}

	private static int GetMaxLicenseCameraCount(byte[] licenseData, LicFileTypes licFileType)
	{
		// The introduction size includes the 16-byte marker, so an unmarked file gets those bytes
		// added back; e.g. 1420-296+16=1140 and 1140/60=19 items. An Undefinite type throws
		// ArgumentOutOfRangeException here.
		var dataSize = licenseData.Length - GetMarkerIntroductionSize(licFileType);
		if (!HasMarker(licenseData)) dataSize += GuidLength;

		// A remainder means the payload is not a whole number of items, so the file is rejected.
		if (dataSize % GetItemSize(licFileType) != 0)
			throw new ServerLicenseException("Битый файл лицензии. hlaserhlkjh");

		return dataSize / GetItemSize(licFileType);
	}

	public static Guid GetFileTypeGuid(LicFileTypes type)
	{
		var field = typeof(LicFileTypes).GetField(type.ToString());

		var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

		// Returns Guid.Empty unless exactly one Description is present; a description that is not
		// a GUID makes Guid.Parse throw FormatException.
		if (attributes == null || attributes.Length != 1)
		{
			return Guid.Empty;
		}

		return Guid.Parse(attributes[0].Description);
	}

	private static int GetSize(LicFileTypes licFileType, int cameraCount)
	{
		// The unmarked length is the marked length less the 16-byte marker.
		return GetSizeWithMarker(licFileType, cameraCount) - GuidLength;
	}

	private static int GetSizeWithMarker(LicFileTypes licFileType, int cameraCount)
	{
		return GetMarkerIntroductionSize(licFileType) +
		       cameraCount * GetItemSize(licFileType);
	}

	private static int GetMarkerIntroductionSize(LicFileTypes licFileType)
	{
		switch (licFileType)
		{
			case LicFileTypes.Guardant:
				return 20;
			case LicFileTypes.HaspSmall:
			case LicFileTypes.HaspBig:
				return 296;
			case LicFileTypes.Undefinite:
				throw new ArgumentOutOfRangeException("LicFileType is undefinite");
			default:
				throw new ArgumentOutOfRangeException("licFileType");
		}
	}

	/// <summary>
	/// Возвращает количество байт, занимаемых одним номером
	/// </summary>
	/// <param name="licFileType"></param>
	/// <returns></returns>
	private static int GetItemSize(LicFileTypes licFileType)
	{
		switch (licFileType)
		{
			case LicFileTypes.Guardant:
				return 432;
			case LicFileTypes.HaspSmall:
				return 60;
			case LicFileTypes.HaspBig:
				return 312;
			case LicFileTypes.Undefinite:
				throw new ArgumentOutOfRangeException("LicFileType is undefinite");
			default:
				throw new ArgumentOutOfRangeException("licFileType");
		}
	}

	private class DescriptionMatcher
	{
		private string _description;

		public DescriptionMatcher(string description)
		{
			_description = description;
		}

		public bool MatchesDescription(FieldInfo field)
		{
			var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
			// Fields without a Description are compared against null and never match.
			string value = attributes.Length > 0 ? attributes[0].Description : null;
			return string.Compare(_description, value, StringComparison.InvariantCultureIgnoreCase) == 0;
		}
	}
}
