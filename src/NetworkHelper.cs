/*
 * Static helpers that build and classify server URLs, produce the multipart part headers and
 * content types, build query strings and return fixed HTML pages. The class also clamps a level
 * into the range 1 to 7.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Gardalor.ClientServer;
using Gardalor.Network;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using log4net;

public static class NetworkHelper
{
	public const int DefaultPort = 8080;
	/// <summary>
	/// Matched as a substring anywhere in the input, so any 127.0.0.x host counts as loopback.
	/// </summary>
	private const string localhostIpPrefix = "127.0.0.";

	public static string ProtocolVersionHeader = "BrirarelProtocolVersion";
	public static string ProductTypeHeader = "BrirarelProductType";
	public static string VersionHeader = "BrirarelVersion";

	public static readonly int SecurePort = 18080;

	public const string DefaultBoundary = "GardalorBoundary";
	/// <summary>
	/// Uses the same boundary that BuildPartHeader writes before every part.
	/// </summary>
	public static readonly string MultipartContentType = $"multipart/x-mixed-replace; boundary={DefaultBoundary}";
	public static int DefaultChunkSize = 32;

	public const string AlternateBoundary = "myboundary";
	public static readonly string AlternateContentType = $"multipart/x-mixed-replace; boundary={AlternateBoundary}";

	public const int DefaultLifetimeMs = 60000;
	public const string RawRequestLifetimeKey = "rawrequestlifetime";
	public static string ServerAddress;

	public const string UserAgent = "Gardalor/1.0";

	public const string LocalHttpUrl = "http://127.0.0.1:8080";

	public const string LocalHost = "127.0.0.1";

	public static byte[] BuildPartHeader(Gardalor.ReusableArray<byte> part)
	{
		return BuildPartHeader(part.Length);
	}

	/// <summary>
	/// Example: length 512 gives "\r\n--GardalorBoundary\r\nContent-Length: 512\r\n\r\n";
	/// Encoding.Default is the machine's ANSI code page, which is enough because the header is
	/// ASCII only.
	/// </summary>
	public static byte[] BuildPartHeader(int length)
	{
		return Encoding.Default.GetBytes(string.Format("\r\n--{0}\r\nContent-Length: {1}\r\n\r\n", DefaultBoundary, length));
	}

	public static string BuildHttpUrl(int port)
	{
		return $"http://{LocalHost}:{port}";
	}

	public static string EnsureHttpScheme(string url)
	{
		if (url.Contains("http://") || url.Contains("https://"))
			return url;
		return $"http://{url}";
	}

    public static bool IsLoopbackAddress(string inputUrl)
	{
		// True when the text contains 127.0.0. or its host is the IPv6 loopback. A null input
		// throws from Contains.
		return inputUrl.Contains(localhostIpPrefix) || IsIpV6LocalHost(inputUrl);
	}

	public static bool IsLoopbackAddress(ServerLocation url)
	{
		return IsLoopbackAddress(url.HttpUrl) || IsLoopbackAddress(url.HttpsUrl); 
	}

	public static bool IsLoopbackAddress(ServerUrls url)
	{
		var isLocalHostLocalUrl = IsLoopbackAddress(url.LocalUrl);

		// An empty ExternalUrl is skipped rather than passed on, because the string overload calls
		// Contains on its argument. LocalUrl gets no such guard.
		if (string.IsNullOrEmpty(url.ExternalUrl))
			return isLocalHostLocalUrl;

		return isLocalHostLocalUrl || IsLoopbackAddress(url.ExternalUrl);
	}

	public static bool IsIPv6Address(string address)
	{
	    if (!System.Net.IPAddress.TryParse(address, out var ipv6))
	        return false;

	    return ipv6.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
	}

	public static string BuildServerUrl(string ip, int port)
	{
		ip = ip.Replace(" ", "");
		return port == SecurePort
			? $"https://{ip}:{port}"
			: $"http://{ip}:{port}";
	}

	public static string BuildServerUrl(string ip, int port, NetworkProtocol protocol)
	{
		ip = ip.Trim();
		// Only NetworkProtocol.Http gets http, and every other value gets https. Only the outer
		// whitespace of ip is trimmed.
		var protocolPrefix = (protocol == NetworkProtocol.Http)
			? $"http://"
			: $"https://";
		return $"{protocolPrefix}{ip}:{port}";
	}

	public static string BuildQueryString(System.Collections.Specialized.NameValueCollection parameters, bool includeQuestionMark = true)
	{

		var queryString = includeQuestionMark ? "?" : string.Empty;
		// Keys and values are URL-encoded, so {a: "1 2"} gives "?a=1+2". An empty collection
		// returns an empty string even when a question mark was asked for.
		if (parameters.Count > 0)
			return queryString + string.Join("&", System.Array.ConvertAll(parameters.AllKeys, key => string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(parameters[key]))));
		return "";
	}

	private static bool IsIpV6LocalHost(string inputUrl)
	{
		try
		{
			// Only an exact ::1 counts. If extracting the host throws, the whole input is compared
			// with ::1 instead.
			if (!System.Net.IPAddress.TryParse(UrlHelper.GetHostFromUrl(inputUrl), out var ip))
				return false;

			if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
				return false;

			if (ip.ToString().Equals("::1"))
				return true;
		}
		catch (Exception)
		{
			if (inputUrl.Equals("::1"))
				return true;
		}

		return false;
	}


	public static string ErrorPageHtml()
	{
		// {0} is a string.Format placeholder for the message, and the page has no other braces
		// that Format would reject.
		return
			"<html><head><meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\" /><title>Brirarel</title></head><body><h1>Brirarel</h1><p>{0}</p></body></html>";
	}

	public static string SilverlightIndexPageHtml()
	{
		// Redirects at once through a zero-delay meta refresh to the Silverlight index page.
		return
			@"<!DOCTYPE html>
					<html lang=""ru"">
					<head>
						<meta charset=""utf-8"" />
						<meta name=""viewport"" content=""width=device-width, initial-scale=1"" >
						<meta http-equiv=""refresh"" content=""0; url=/web/silverlight/index.html?v=3.5.34"" />
						<title>brirarel</title>
						<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
						<link rel=""shortcut icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					</head>
					<body></body>
					</html>";
	}

	public static string IndexPageHtml()
	{
		// The same immediate redirect page, pointing at the plain web index.
		return
			@"<!DOCTYPE html>
					<html lang=""ru"">
					<head>
						<meta charset=""utf-8"" />
						<meta name=""viewport"" content=""width=device-width, initial-scale=1"" >
						<meta http-equiv=""refresh"" content=""0; url=/web/index.html?v=3.5.34"" />
						<title>brirarel</title>
						<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
						<link rel=""shortcut icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					</head>
					<body></body>
					</html>";
	}

	public static int ClampLevel(int qualityVal)
	{
		const int maxQualityValue = 7;
		const int minQualityValue = 1;
		// The range is 1 to 7 inclusive, so 9 gives 7, 0 gives 1 and 4 stays 4.
		if (qualityVal > maxQualityValue)
			return maxQualityValue;

		if (qualityVal < minQualityValue)
			return minQualityValue;

		return qualityVal;
	}
}
