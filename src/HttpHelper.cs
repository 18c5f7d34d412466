/*
 * Static helpers for building HTTP and HTTPS URLs, multipart part headers, query strings and fixed
 * HTML pages, and for deciding whether an address is loopback. Shared constants tie the methods
 * together: DefaultBoundary feeds both MultipartContentType and GetPartHeader, and SecurePort
 * chooses the scheme in BuildUrl. Every IsLocalAddress overload ends in the string version, which
 * combines a 127.0.0. prefix match with an IPv6 loopback check.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Web;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Network;
using Gardalor.Util;

public static partial class HttpHelper
{
	/// <summary>
	/// This boundary appears in MultipartContentType and in every header from GetPartHeader, so the
	/// declared stream boundary and the separators written between parts match.
	/// </summary>
	public const string DefaultBoundary = "GardalorBoundary";
	/// <summary>
	/// Matched as a substring, so any 127.0.0.x host anywhere in the URL counts as local.
	/// </summary>
	private const string c_localHost = "127.0.0.";
	public const int DefaultPort = 8080;
	/// <summary>
	/// BuildUrl(string, int) picks https only when the port equals this value.
	/// </summary>
	public readonly static int SecurePort = 18080;

	public const string AlternateBoundary = "myboundary";
	public const string UserAgent = "Gardalor/1.0";
	public const string DefaultLocalUrl = "http://127.0.0.1:8080";
	public const string KGardalorServerHostName = "127.0.0.1";
	public const int DefaultTimeout = 60000;
	public const string KeepRawRequestAliveHeader = "rawrequestlifetime";
	public const string ForwardedHostHeader = "X-Forwarded-Host";
	public static readonly string MultipartContentType = $"multipart/x-mixed-replace; boundary={DefaultBoundary}";
	public static int DefaultBufferSize = 32;
	public static readonly string AlternateMultipartContentType = $"multipart/x-mixed-replace; boundary={AlternateBoundary}";
	public static string ProtocolVersionHeader = "MacroscopProtocolVersion";
	public static string ProductTypeHeader = "MacroscopProductType";
	public static string VersionHeader = "MacroscopVersion";

	public static byte[] GetPartHeader(ReusableArray<byte> data)
	{
		return GetPartHeader(data.Length);
	}
	/// <summary>
	/// Builds the separator written before each part: CRLF, "--" and the boundary, a Content-Length
	/// line, then a blank line. For example, length 1024 gives
	/// "\r\n--GardalorBoundary\r\nContent-Length: 1024\r\n\r\n", encoded with Encoding.Default.
	/// </summary>
	public static byte[] GetPartHeader(int length)
	{
		return System.Text.Encoding.Default.GetBytes(string.Format("\r\n--{0}\r\nContent-Length: {1}\r\n\r\n", DefaultBoundary, length));
	}

	public static string BuildHttpUrl(int port)
	{
		return $"http://{KGardalorServerHostName}:{port}";
	}
	public static string EnsureScheme(string ip)
	{

		return (ip.Contains("http://") || ip.Contains("https://") ? ip : "http://" + ip);
	}

	public static bool IsLocalAddress(string url)
	{
		return (url.Contains(c_localHost) || IsTrueLocalhost(url));
	}
	public static bool IsLocalAddress(ServerLocation url)
	{
		// The location counts as local if either its HTTP or its HTTPS URL is local.
		return (IsLocalAddress(url.HttpUrl) || IsLocalAddress(url.HttpsUrl));
	}
	public static bool IsLocalAddress(ServerUrls url)
	{
		var localCheck = IsLocalAddress( url.LocalUrl);
		// An empty external URL skips the second check, so the result rests on LocalUrl alone.
		if (String.IsNullOrEmpty(url.ExternalUrl)) return localCheck;
		return (localCheck || IsLocalAddress(url.ExternalUrl));
	}

	public static bool IsIPv6Address(string url)
	{
		IPAddress ip;
		// A string that fails to parse as an address, such as one with a scheme, gives false.
		if (!IPAddress.TryParse(url, out ip))
		{
			return false;
		}
		return ip.AddressFamily == AddressFamily.InterNetworkV6;
	}
	public static string BuildUrl(string ipAddress, int port)
	{
		// Removes every space, not only those at the ends, unlike the overload below, which only
		// trims.
		ipAddress = ipAddress.Replace(" ", "");
		if (port == HttpHelper.SecurePort)
			return $"https://{ipAddress}:{port}";
		return $"http://{ipAddress}:{port}";
	}
	public static string BuildUrl(string ipAddress, int port, NetworkProtocol protocol)
	{
		ipAddress = ipAddress.Trim();
		// Any protocol value other than Http yields https.
		string prefix = protocol== NetworkProtocol.Http ? "http://" : "https://";
		return $"{prefix}{ipAddress}:{port}";
	}

	public static string ServerHostOverride;
	private static bool IsTrueLocalhost(string url)
	{
		try
		{
			IPAddress ip;
			// Only the parsed IPv6 loopback "::1" returns true; IPv4 hosts return false here and
			// are left to the prefix check.
			if (!IPAddress.TryParse(Gardalor.Util.UrlHelper.GetHostFromUrl(url), out ip))
			{
				return false;
			}
			if (ip.AddressFamily != AddressFamily.InterNetworkV6)
			{
				return false;
			}
			if (ip.ToString().Equals("::1"))
			{
				return true;
			}
		}
		catch (Exception e)
		{
			// If extracting or parsing the host throws, only the bare string "::1" counts as
			// local.
			if (url.Equals("::1"))
				return true;
		}
		return false;
	}

	public static string BuildQueryString(System.Collections.Specialized.NameValueCollection queryParameters, bool leadingQuestionMark = true)
	{
		string questionMarkPrefix = leadingQuestionMark ? "?" : string.Empty;
		// An empty collection returns an empty string, with no "?" even when leadingQuestionMark
		// is true.
		if (queryParameters.Count > 0)
		{
			// Keys and values are URL-encoded and joined with "&", so {a: "x y", b: "1"} gives
			// "?a=x+y&b=1".
			return questionMarkPrefix + string.Join("&", Array.ConvertAll(queryParameters.AllKeys,
				key => string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(queryParameters[key]))));
		}
		return "";
	}

	public static string GetErrorPageTemplate()
	{
		// The {0} placeholder is meant for string.Format with the error message.
		return @"<html><head><meta http-equiv=""content-type"" content=""text/html;charset=utf-8"" /><title>Macroscop</title></head><body><h1>Macroscop</h1><p>{0}</p></body></html>";
	}

	/// <summary>
	/// Переадресация на последнюю версию silverlight-интерфейса
	/// </summary>
	public static string GetSilverlightRedirectPage()
	{
		return @"<!DOCTYPE html>
					<html lang=""ru"">
					<head>
						<meta charset=""utf-8"" />
						<meta name=""viewport"" content=""width=device-width, initial-scale=1"" >
						<meta http-equiv=""refresh"" content=""0; url=/web/silverlight/index.html?v=3.6.84"" />
						<title>macroscop</title>
						<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
						<link rel=""shortcut icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					</head>
					<body></body>
					</html>";
	}
	
	/// <summary>
	/// Переадресация на последнюю версию html-интерфейса
	/// </summary>
	public static string GetIndexRedirectPage()
	{
		return @"<!DOCTYPE html>
					<html lang=""ru"">
					<head>
						<meta charset=""utf-8"" />
						<meta name=""viewport"" content=""width=device-width, initial-scale=1"" >
						<meta http-equiv=""refresh"" content=""0; url=/web/index.html?v=3.6.84"" />
						<title>macroscop</title>
						<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
						<link rel=""shortcut icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					</head>
					<body></body>
					</html>";
	}

	/// <summary>
	/// Keeps the count within 1 to 7: 0 or a negative number gives 1, 10 gives 7, and 4 stays 4.
	/// </summary>
	public static int ClampLevel(int usersCount)
	{
		if (usersCount > 7)
		{
			return 7;
		}
		if (usersCount < 1)
		{
			return 1;
		}
		return usersCount;
	}
}
