/*
 * Reads the license file, works out its layout and keeps the result in static fields that the
 * public properties expose. LoadLicense clears that state, checks that the file exists, then
 * parses its bytes; until LoadLicense is called, the properties report false, zero and no key
 * type. The layout is found from a GUID in the last 16 bytes, matched against the Description
 * attributes of LicFileTypes members. For files without such a GUID, the layout is found from the
 * exact length of a legacy file. The header and record sizes of that layout then give the number
 * of license records.
 */
using Gardalor.Protection;
using Gardalor.ClientServer;
using CommonTools.Extensions;
using CommonTools.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Класс для работы с информацией об ключе защиты
/// </summary>
public static class LicenseFileReader
{
    private static ProtectionKeyTypes _protectionKeyType = ProtectionKeyTypes.Undefinite;
    /// <summary>
    /// Record count of a recognised legacy Guardant file: 20 + 19 × 432 − 16 = 8212 bytes.
    /// </summary>
    private const int GuardantFileLicenseCount = 19;
    /// <summary>
    /// Also used as a record count for both legacy HASP lengths: HaspBig is 296 + 19 × 312 − 16 =
    /// 6208 bytes, and HaspSmall is 296 + 19 × 60 − 16 = 1420 bytes.
    /// </summary>
    public const int FileTailLength = 19;
    public const int MaxCheckCount = 100;
    /// <summary>
    /// Признак того, что найден файл лицензии.
    /// </summary>
    private static bool _licenseFileExists;

    private static int _licenseCount;        

    /// <summary>
    /// Признак наличия файла лицензии.
    /// </summary>
    public static bool IsLicenseValid
    {
        get { return _licenseFileExists; }
    }
    
    public const int GuidByteLength = 16;

    /// <summary>
    /// Количество лицензий в файле.
    /// </summary>
    public static int LicenseCount
    {
        get { return _licenseCount; }
    }

    /// <summary>
    /// Признак того, что обнаружен программный ключ Hasp.
    /// </summary>
    public static bool IsHaspKey
    {
        get { return _protectionKeyType == ProtectionKeyTypes.Hasp; }
    }

    /// <summary>
    /// Признак того, что обнаружен программный ключ Guardant.
    /// </summary>
    public static bool IsGuardantKey
    {
        get { return _protectionKeyType == ProtectionKeyTypes.Guardant; }
    }

    /// <summary>
    /// Сбрасывает и заново загружает информацию о ключе
    /// </summary>
    public static void LoadLicense()
    {
        ResetState();
        // If parsing below throws, this flag stays true while LicenseCount stays zero.
        _licenseFileExists = TransactionalFile.Exists(AppFileNames.LicenceFilePath);
        
        if (!_licenseFileExists)
        {
            return;
        }

        ParseLicense(ReadLicenseBytes());
    }

    public static byte[] ReadLicenseBytes()
    {
        return TransactionalFile.Read(AppFileNames.LicenceFilePath);
    }

    private static void ResetState()
    {
        _licenseFileExists = false;
        _licenseCount = 0;            
        _protectionKeyType = ProtectionKeyTypes.Undefinite;
    }

    private static void ParseLicense(byte[] licBytes)
    {
        LicFileTypes licFileType = DetectLicenseFileType(licBytes);
        _protectionKeyType = ToProtectionKeyType(licFileType);
        _licenseCount = CalculateLicenseCount(licBytes, licFileType);
    }

    public static LicFileTypes DetectLicenseFileType(byte[] licBytes)
    {
        if (!(HasFileTypeGuid(licBytes)))
        {
            return GetFileTypeByLength(licBytes);
        }

        return GetFileTypeByGuid(licBytes);
    }

    private static bool HasFileTypeGuid(byte[] licBytes)
    {
        return !(GetFileTypeByGuid(licBytes) == LicFileTypes.Undefinite);
    }

    private static LicFileTypes GetFileTypeByGuid(byte[] licBytes)
    {
        Guid guid = ReadFileTypeGuid(licBytes);
        return FindFileTypeByGuid(guid);
    }

    private static LicFileTypes GetFileTypeByLength(byte[] licBytes)
    {
        // Any other length gives Undefinite, and CalculateLicenseCount then throws
        // ArgumentOutOfRangeException from GetHeaderLength.
        if (licBytes.Length == GetLegacyFileLength(LicFileTypes.Guardant, GuardantFileLicenseCount))
        {
            return LicFileTypes.Guardant;
        }

        if (licBytes.Length == GetLegacyFileLength(LicFileTypes.HaspBig, FileTailLength))
        {
            return LicFileTypes.HaspBig;
        }

        if (licBytes.Length == GetLegacyFileLength(LicFileTypes.HaspSmall, FileTailLength))
        {
            return LicFileTypes.HaspSmall;
        }

        return LicFileTypes.Undefinite;
    }

    private static Guid ReadFileTypeGuid(byte[] licBytes)
    {
        var destArray = new byte[GuidByteLength];
        // The GUID is taken from the last 16 bytes. A file shorter than 16 bytes makes Array.Copy
        // throw.
        Array.Copy(licBytes, (licBytes.Length - GuidByteLength), destArray, 0, GuidByteLength);
        return new Guid(destArray);
    }

    private static LicFileTypes FindFileTypeByGuid(Guid guid)
    {
        // On an enum, GetFields also returns the value__ field. That field has no Description, so
        // it never matches.
        var fiexdFields = new List<FieldInfo>(typeof(LicFileTypes).GetFields());
        var matcher = new DescriptionMatcher(guid.ToString());
        // The first member whose Description equals the GUID text, ignoring case, is chosen.
        // Guid.ToString gives the hyphenated form without braces, so descriptions must be written
        // that way.
        var fieldInfo = fiexdFields.Find(matcher.MatchesDescription);
        if (!(fieldInfo != null))
        {
            return LicFileTypes.Undefinite;
        }

        return (LicFileTypes)fieldInfo.GetRawConstantValue();
    }

    private static ProtectionKeyTypes ToProtectionKeyType(LicFileTypes licFileType)
    {
        switch (licFileType)
        {
            case LicFileTypes.Guardant:
                return ProtectionKeyTypes.Guardant;
            case LicFileTypes.HaspSmall:
            case LicFileTypes.HaspBig:
                return ProtectionKeyTypes.Hasp;
            default:
                return ProtectionKeyTypes.Undefinite;
        }
    }

    private static int CalculateLicenseCount(byte[] licBytes, LicFileTypes licFileType)
    {
        // Legacy files lack the 16-byte GUID, yet their lengths are worked out as if they had it,
        // so the GUID length is added back. For example, a 1420-byte HaspSmall file gives 1420 −
        // 296 + 16 = 1140, and 1140 / 60 = 19 records.
        var length = licBytes.Length - GetHeaderLength(licFileType);
        if (!(HasFileTypeGuid(licBytes)))
        {
            length += GuidByteLength;
        }

        // Any remainder rejects the file with ServerLicenseException.
        if ((length % GetRecordLength(licFileType)) != 0)
        {
            throw new ServerLicenseException("Битый файл лицензии. hlaserhlkjh");
        }

        return length / GetRecordLength(licFileType);
    }

    /// <summary>
    /// This is the reverse of FindFileTypeByGuid. Members without exactly one Description give
    /// Guid.Empty, and a Description that is not a GUID makes Guid.Parse throw FormatException.
    /// </summary>
    public static Guid GetFileTypeGuid(LicFileTypes licFileType)
    {
        var array = typeof(LicFileTypes).GetField(licFileType.ToString()).
            GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
        if (array == null || array.Length != 1)
        {
            return Guid.Empty;
        }

        return Guid.Parse(array[0].Description);
    }

    private static int GetLegacyFileLength(LicFileTypes licFileType, int counter)
    {
        return GetFileLength(licFileType, counter) - GuidByteLength;
    }

    private static int GetFileLength(LicFileTypes licFileType, int counter)
    {
        return GetHeaderLength(licFileType) + (counter * GetRecordLength(licFileType));
    }

    /// <summary>
    /// A GUID file is this header plus whole records, with the trailing GUID counted inside that
    /// length.
    /// </summary>
    private static int GetHeaderLength(LicFileTypes licFileType)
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

    private static int GetRecordLength(LicFileTypes licFileType)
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

    /// <summary>
    /// Holds the GUID text so that MatchesDescription can be passed to List.Find as a predicate.
    /// </summary>
    private class DescriptionMatcher
    {
        private string _guidString;

        public DescriptionMatcher(string thisGuidStr)
        {
            _guidString = thisGuidStr;
        }

        public bool MatchesDescription(FieldInfo f)
        {
            var customAttributes = f.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            // A field without the attribute compares its GUID text against null, which is never
            // equal.
            string description = customAttributes.Length == 0 ? null : customAttributes[0].Description;
            return string.Compare(_guidString, description, StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
