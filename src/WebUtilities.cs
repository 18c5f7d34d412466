/*
 * Gathers constants and helpers for the client's HTTP side: port and boundary values, builders for
 * server, loopback and query URLs, checks for loopback and local IPv6 hosts, multipart part
 * headers and HTML page templates. Server lookup per channel goes through two replaceable resolver
 * delegates, each defaulting to a query on the client configuration. The class is static, so the
 * resolvers and the public fields are shared by every caller.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Gardalor;
using Gardalor.Config;
using Localization;

public static class WebUtilities
{
	/// <summary>
	/// Maps a channel id to its server; may return null when none is known.
	/// </summary>
	public delegate SecServer ServerLookup(Guid channelId);

	public const int HttpPort = 8080;

	/// <summary>
	/// BuildServerUrl chooses the https scheme only for this port.
	/// </summary>
	public const int HttpsPort = 18080;

	public const string DefaultBoundary = "GardalorBoundary";

	public const string UserAgent = "Gardalor/1.0";

	public const string DefaultServerUrl = "http://127.0.0.1:8080";

	public const string LoopbackAddress = "127.0.0.1";

	public static string ProtocolVersionHeader = "BrirarelProtocolVersion";

	public static string ProductTypeHeader = "BrirarelProductType";

	public static string VersionHeader = "BrirarelVersion";

	/// <summary>
	/// Uses the same boundary that GetPartHeader writes, so a reader of this content type can split
	/// the parts.
	/// </summary>
	public static readonly string MultipartContentType = string.Format("multipart/x-mixed-replace; boundary={0}", "GardalorBoundary");

	public static int InitialBufferSize = 128;

	public static int MinBufferSize = 32;

	public const string AltBoundary = "myboundary";

	public static readonly string AltMultipartContentType = string.Format("multipart/x-mixed-replace; boundary={0}", "myboundary");

	private const string LoopbackPrefix = "127.0.0.";

	public static volatile bool IsInitialized;

	public static string ClientName;

	public static Guid InstanceId;

	public static string SessionInfo;

	private static ServerLookup _channelServerResolver = DefaultServerForChannelResolver;

	private static ServerLookup _reservingServerResolver = DefaultReservingServerForChannelResolver;

	/// <summary>
	/// Assigning replaces the channel lookup for all callers; the default reads the client
	/// configuration.
	/// </summary>
	public static ServerLookup ChannelServerResolver
	{
		get
		{
			return _channelServerResolver;
		}
		set
		{
			_channelServerResolver = value;
		}
	}

	/// <summary>
	/// Returns null when no client exists, its configuration is null, or the channel has no server.
	/// </summary>
	private static SecServer DefaultServerForChannelResolver(Guid channelId)
	{
		if (!ClientFacade.HasClient)
		{
			return null;
		}
		CommonConfig config = ClientFacade.Config;
		if (config == null)
		{
			return null;
		}
		SecServer serverByChannel = config.GetServerByChannel(channelId);
		if (serverByChannel == null)
		{
			return null;
		}
		return serverByChannel;
	}

	public static ServerLookup ReservingServerResolver
	{
		get
		{
			return _reservingServerResolver;
		}
		set
		{
			_reservingServerResolver = value;
		}
	}

	/// <summary>
	/// Works like the channel resolver but asks the configuration for the reserving server; a null
	/// configuration yields null through the null-conditional call.
	/// </summary>
	private static SecServer DefaultReservingServerForChannelResolver(Guid channelId)
	{
		if (!ClientFacade.HasClient)
		{
			return null;
		}
		return ClientFacade.Config?.GetReservingServerByChannel(channelId);
	}

	public static byte[] GetPartHeader(ReusableArray<byte> part)
	{
		return GetPartHeader(part.Length);
	}

	/// <summary>
	/// For a length of 5 the bytes are CRLF, two dashes and the boundary, CRLF, "Content-Length:
	/// 5", then a blank line; the leading CRLF ends the previous part's body.
	/// </summary>
	public static byte[] GetPartHeader(int contentLength)
	{
		return Encoding.Default.GetBytes($"\r\n--{"GardalorBoundary"}\r\nContent-Length: {contentLength}\r\n\r\n");
	}

	/// <summary>
	/// Limits the value to 1 through 7: 9 gives 7, 0 gives 1, and 4 stays 4.
	/// </summary>
	public static int ClampValue(int value)
	{
		if (value > 7)
		{
			return 7;
		}
		if (value < 1)
		{
			return 1;
		}
		return value;
	}

	public static string BuildLoopbackUrl(int port)
	{
		return $"http://{"127.0.0.1"}:{port}";
	}

	/// <summary>
	/// Matches the schemes anywhere in the string, not only as a prefix, so an address already
	/// carrying either scheme is returned unchanged.
	/// </summary>
	public static string EnsureHttpScheme(string address)
	{
		if (address.Contains("http://") || address.Contains("https://"))
		{
			return address;
		}
		return $"http://{address}";
	}

	public static bool IsLoopbackHost(string host)
	{
		if (!host.Contains("127.0.0."))
		{
			return IsLocalIPv6Address(host);
		}
		return true;
	}

	public static bool IsIPv6Address(string host)
	{
		if (!IPAddress.TryParse(host, out var address))
		{
			return false;
		}
		return address.AddressFamily == AddressFamily.InterNetworkV6;
	}

	public static string BuildServerUrl(string host, int port)
	{
		// Spaces are stripped before the host is embedded; no other normalization happens.
		host = host.Replace(" ", "");
		if (port == HttpsPort)
		{
			return $"https://{host}:{port}";
		}
		return $"http://{host}:{port}";
	}

	private static bool IsLocalIPv6Address(string host)
	{
		if (!IPAddress.TryParse(AppHelpers.GetHost(host), out var address))
		{
			return false;
		}
		if (address.AddressFamily != AddressFamily.InterNetworkV6)
		{
			return false;
		}
		if (address.IsIPv6SiteLocal)
		{
			return true;
		}
		// Takes the first non-empty group of the textual address; "::1" gives "1", which the
		// length check below accepts.
		string text = address.ToString().Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0];
		if (text.Length < 2)
		{
			return true;
		}
		// A four-character group starting with fc or fd, such as "fd12" from "fd12:3456::1",
		// counts as local.
		if (text.Substring(0, 2) == "fc" && text.Length >= 4)
		{
			return true;
		}
		if (text.Substring(0, 2) == "fd" && text.Length >= 4)
		{
			return true;
		}
		// The values fe80 and 100 must match the whole first group exactly.
		if (text == "fe80")
		{
			return true;
		}
		if (text == "100")
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keys and values are URL-encoded and joined with ampersands after a question mark; {a: "x y"}
	/// gives "?a=x+y", and an empty collection gives an empty string.
	/// </summary>
	public static string BuildQueryString(NameValueCollection parameters)
	{
		QueryStringEncoder queryStringEncoder = new QueryStringEncoder();
		queryStringEncoder.Parameters = parameters;
		if (queryStringEncoder.Parameters.Count > 0)
		{
			return "?" + string.Join("&", Array.ConvertAll<string, string>(queryStringEncoder.Parameters.AllKeys, queryStringEncoder.EncodeParameter));
		}
		return "";
	}

	/// <summary>
	/// The {0} slot takes the message when the template is passed to string.Format.
	/// </summary>
	public static string ErrorPageTemplate()
	{
		return "<html><head><meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\" /><title>Brirarel</title></head><body><h1>Brirarel</h1><p>{0}</p></body></html>";
	}

	/// <summary>
	/// CSS braces are doubled so string.Format leaves them intact while filling {0}; the localized
	/// link text is inserted with one word removed case-insensitively.
	/// </summary>
	public static string HomePageTemplate()
	{
		return "\r\n\t\t\t\t<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"><title>Brirarel</title>\r\n\t\t\t\t<style type=\"text/css\">\r\n\t\t\t\t   .main-block\r\n\t\t\t\t   {{\r\n   \t\t\t\t\t\twidth: 470;\r\n\t\t\t\t\t\tmargin-left:auto;\r\n\t\t\t\t\t\tmargin-right:auto;\r\n\t\t\t\t\t\tborder: 1px solid #000000;\r\n\t\t\t\t   }}\r\n\t\t\t\t   .links-and-info\r\n\t\t\t\t   {{\r\n   \t\t\t\t\t\theight: 160;\r\n\t\t\t\t\t\tmargin-left:auto;\r\n\t\t\t\t\t\tmargin-right:auto;\r\n\t\t\t\t\t\tborder: 0px solid #0000ff;\r\n\t\t\t\t\t\tbackground: #fff5dc;\r\n\t\t\t\t   }}\r\n\t\t\t\t   .links\r\n\t\t\t\t   {{\r\n   \t\t\t\t\t\tmargin-top: 20;\r\n\t \t\t\t\t\tfloat: left;\r\n\t\t\t\t\t\twidth: 30%;\r\n\t\t\t\t   }}\r\n\t\t\t\t   .info\r\n\t\t\t\t   {{\r\n   \t\t\t\t\t\tfloat: left;\r\n\t\t\t\t\t\twidth: 70%;\r\n\t\t\t\t\t\tmargin-top: 30;\r\n\t\t\t\t   }}\r\n\t\t\t\t  </style>\r\n\t\t\t\t  </head>\r\n\t\t\t\t<body>\r\n\t\t\t\t<div class=\"main-block\" >\r\n\t\t\t\t\t<div class=\"mcheader\"   >\r\n\t\t\t\t\t\t<img src=\"web/header.png\" height=\"auto\"  width=\"100%\" alt=\"Brirarel\" style=\"max-height: 90px;\"/>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div  class=\"links-and-info\" >\r\n\t\t\t\t\t\t<div class=\"links\" align=\"center\"><a href=\"web/index.html\">\r\n\t\t\t\t\t\t\t\t\t\t\t\t<button ><img  src=\"web/brirarel.png\"/>\r\n\t\t\t\t\t\t\t\t\t\t\t\t<p style=\"margin-top: 0.3em;\">" + Regex.Replace(Strings.ServerLib.ServerWorker.WebClientLink, "brirarel", "", RegexOptions.IgnoreCase) + "</p>\r\n\t\t\t\t\t\t\t\t\t\t\t\t</button></a>\r\n\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"info\" ><span>{0}</span></div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t </div>\r\n\t\t\t\t</body></html>";
	}

	/// <summary>
	/// Refreshes immediately to /web/index.html and has no format slots.
	/// </summary>
	public static string RedirectPageTemplate()
	{
		return "<!DOCTYPE html>\r\n\t\t\t\t\t<html lang=\"ru\">\r\n\t\t\t\t\t<head>\r\n\t\t\t\t\t\t<meta charset=\"utf-8\" />\r\n\t\t\t\t\t\t<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\" >\r\n\t\t\t\t\t\t<meta http-equiv=\"refresh\" content=\"0; url=/web/index.html\" />\r\n\t\t\t\t\t\t<title>brirarel</title>\r\n\t\t\t\t\t\t<link rel=\"icon\" href=\"favicon.ico\" type=\"image/x-icon\" />\r\n\t\t\t\t\t\t<link rel=\"shortcut icon\" href=\"favicon.ico\" type=\"image/x-icon\" />\r\n\t\t\t\t\t</head>\r\n\t\t\t\t\t<body></body>\r\n\t\t\t\t\t</html>";
	}

	/// <summary>
	/// Holds the collection so EncodeParameter can serve as the converter passed to
	/// Array.ConvertAll.
	/// </summary>
	private sealed class QueryStringEncoder
	{
		public NameValueCollection Parameters;

		internal string EncodeParameter(string key)
		{
			return string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(Parameters[key]));
		}
	}
}
