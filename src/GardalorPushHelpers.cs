/*
 * Static helpers for the push HTTP channel. They build the byte header that precedes each
 * multipart part, build loopback and base URLs and query strings, produce HTML for a status page
 * and a redirect page, clamp a camera jump amount, and test a URL for the IPv6 loopback host.
 * Process-wide values live in public static fields that any thread can read. ExpiryTimer, in the
 * same file, is a separate idle timer that callers restart with Touch and poll with HasExpired.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Web;
using Gardalor;
using Gardalor.Util;
using Localization;
using static Localization.Strings.ServerLib;

public static partial class HttpHelper
{
	/// <summary>
	/// Префикс локальных адресов
	/// </summary>
	private const string LoopbackV4Prefix = "127.0.0.";

	/// <summary>
	/// User-Agent HTTP-агента
	/// </summary>
	public const string ProductAgent = "GardalorCALLEVEL/1.0";

	/// <summary>
	/// URL локального сервера по умолчанию
	/// </summary>
	public const string DefaultUrl = "http://127.0.0.1:8080";

	/// <summary>
	/// IP-адрес локального хоста
	/// </summary>
	public const string LoopbackAddress = "127.0.0.1";

	/// <summary>
	/// Таймаут ожидания исходящего соединения (мс)
	/// </summary>
	public const int ConnectTimeoutMs = 60000;

	/// <summary>
	/// volatile makes a write from one thread visible to other threads that poll this flag, without
	/// a lock.
	/// </summary>
	public static volatile bool IsShuttingDown;

	public static string SessionKey;

	public static Guid LocalPuid;

	public static string HostAddress;

	/// <summary>
	/// Разделитель фрагментов
	/// </summary>
	public const string PushBoundary = "myboundary";

	/// <summary>
	/// Unlike the const members, these keys and PushHeaderLength are plain static fields and can be
	/// reassigned at run time.
	/// </summary>
	public static string ProtocolVersionNameKey = "MelneDorProtocolVersionName";
	public static string ProductTypeNameKey = "MelneDorProductTypeName";
	public static string VersionNameKey = "MelneDorVersionName";

	public static int PushHeaderLength = 32;

	/// <summary>
	/// Алгоритм мультиплексирования фрагментов
	/// </summary>
	public static readonly string PushContentType = $"multipart/x-mixed-replace; boundary={PushBoundary}";

	/// <summary>
	/// Создает заголовок фрагмента
	/// </summary>
	public static byte[] BuildPartHeader(ReusableArray<byte> frame)
	{
		// Passes only the frame's length to the int overload; the frame bytes themselves are not
		// read.
		return BuildPartHeader(frame.Length);
	}

	/// <summary>
	/// Создает заголовок фрагмента
	/// </summary>
	public static byte[] BuildPartHeader(int frameLength)
	{
		// Used by both overloads. For a 1024-byte frame this gives
		// "\r\n--GardalorBoundary\r\nContent-Length: 1024\r\n\r\n". Encoding.Default is the system
		// code page, but every character here is ASCII.
		return System.Text.Encoding.Default.GetBytes(String.Format("\r\n--{0}\r\nContent-Length: {1}\r\n\r\n", DefaultBoundary, frameLength));
	}

	/// <summary>
	/// Получает локальный url, состоящий из url протокола и порта
	/// </summary>
	public static string BuildLoopbackUrl(int port)
	{
		return String.Format("http://{0}:{1}", LoopbackAddress, port);
	}

	/// <summary>
	/// Корректирует URL сервера, если в начале не указан протокол добавляет http://
	/// </summary>
	/// <param name="url">URL сервера</param>
	/// <returns>Исправленный url</returns>
	public static string EnsureHttpScheme(string url)
	{
		if (url.Contains("http://") || url.Contains("https://"))
		{
			return url;
		}
		return String.Format("http://{0}", url);
	}

	/// <summary>
	/// Создает url из хоста и порта
	/// </summary>
	public static string BuildBaseUrl(string host, int port)
	{
		// Spaces are removed first, so a host given as "my host" appears as "myhost" in the URL.
		host = host.Replace(" ", "");
		// The scheme depends on the port alone: only a port equal to SecurePort gets https, and
		// every other port gets http whatever the host.
		if (port == SecurePort)
		{
			return String.Format("https://{0}:{1}", host, port);
		}
		return String.Format("http://{0}:{1}", host, port);
	}

	/// <summary>
	/// Сериализует имена параметров и их значения, переданных в HTTP-запросе, в строку запроса
	/// </summary>
	public static string BuildQueryString(NameValueCollection replyParams)
	{
		if (replyParams.Count > 0)
		{
			// Names and values are encoded separately, so a = "1 2" and b = "x&y" give
			// "?a=1+2&b=x%26y"; a name added twice appears once, with its values comma-joined by
			// the indexer, as in "?a=1%2c2".
			return "?" + String.Join("&",
				Array.ConvertAll(replyParams.AllKeys, name => String.Format("{0}={1}", HttpUtility.UrlEncode(name), HttpUtility.UrlEncode(replyParams[name]))));
		}
		return "";
	}

	/// <summary>
	/// Returns a String.Format template rather than finished HTML: the CSS braces are doubled so
	/// formatting turns them into single ones, and {0} in the info block receives the message text.
	/// The version, language code and link captions are concatenated in each time this runs.
	/// </summary>
	public static string GetStatusPageTemplate()
	{
		return @"
				<html>
				<head>
					<meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"">
					<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					<title>melnedor</title>
					<style type=""text/css"">
						body {{
							background-color: #A8A7AC;
							font-family: 'Segoe UI',sans-serif;
						}}

						.main-block {{
							width: 500px;
							margin: 0 auto;
							overflow: hidden;
							border-radius: 3px;
						}}

						.links-and-info {{
							margin: 0 auto;
							padding: 10px;
							background: #F2F2F2;
						}}

						.link {{
							width: 100%;
							display: inline-block;
							margin-bottom: 25px;
						}}

							.link:first-child {{
								margin-top: 15px;
							}}

							.link:link,
							.link:visited,
							.link:active {{
								text-decoration: none;
								color: black;
							}}

							.link:hover {{
								background-color: #CCCCCC;
								border-radius: 3px;
							}}

							.link .link-image {{
								width: 50px;
								height: 50px;
								margin-right: 10px;
							}}

							.link .link-text {{
								vertical-align: top;
								height: 50px;
								line-height: 50px;
							}}

						.info {{
							border: 1px solid #A8A7AC;
							width: 100%;
							height: 250px;
							overflow-x: hidden;
							overflow-y: auto;
						}}

						.message-text {{
							margin: 0 10px 0 10px;
						}}
					</style>
				</head>
				<body>
					<div class=""main-block"">
						<div class=""mcheader"">
							<img src=""/web/Content/header.png"" height=""80"" width=""500"" alt=""melnedor"" />
						</div>
						<div class=""links-and-info"">
							<div class=""links"">
								<a class=""link"" href=""/web/index.html?v=" + ProductTypeRegistry.ProductTypeProvider.Version + @""">
									<img class=""link-image"" src=""/web/Content/melnedor.png"" alt=""logo"" /><span class=""link-text"">" + ServerWorker.NewWebClientLink + @"</span>
								</a>
								<a class=""link"" href=""/web/silverlight/index.html?v=" + ProductTypeRegistry.ProductTypeProvider.Version + "&lang=" + LocalizationManager.Instance.CurrentLanguage.TwoLetterISOLanguageName + @""">
									<img class=""link-image"" src=""/web/Content/melnedor.png"" alt=""logo"" /><span class=""link-text"">" + ServerWorker.WebClientLink + @"</span>
								</a>
							</div>
							<div class=""info"">
								<p class=""message-text"">{0}</p>
							</div>
						</div>
					</div>
				</body>
				</html>";
	}

	/// <summary>
	/// Возвращает страницу, redirect-ящую на 'index.html' ('v' = текущая версия)
	/// </summary>
	public static string GetWebRedirectPage()
	{
		// The zero-second meta refresh sends the browser straight to /web/index.html, carrying the
		// current product version in v so the target URL changes whenever the version does.
		return @"<!DOCTYPE html>
					<html lang=""ru"">
					<head>
						<meta charset=""utf-8"" />
						<meta name=""viewport"" content=""width=device-width, initial-scale=1"" >
						<meta http-equiv=""refresh"" content=""0; url=/web/index.html?v=" + ProductTypeRegistry.ProductTypeProvider.Version + @""" />
						<title>melnedor</title>
						<link rel=""icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
						<link rel=""shortcut icon"" href=""/web/Content/favicon.ico"" type=""image/x-icon"" />
					</head>
					<body></body>
					</html>";
	}

	/// <summary>
	/// Ограничивает значение диапазоном от 1 до 7
	/// </summary>
	public static int NormalizeCameraJump(int amount)
	{
		// Clamps to 1..7: 9 becomes 7, 0 or -3 becomes 1, and 4 is returned as is.
		if (amount > 7)
		{
			return 7;
		}
		if (amount < 1)
		{
			return 1;
		}
		return amount;
	}

	private static bool IsLocalAdressV6(string value)
	{
		IPAddress addr;

		// Only the host part is parsed; a host name that is not a literal IP address fails
		// TryParse and counts as not local, as does an IPv4 loopback at the next check.
		if (!IPAddress.TryParse(UrlHelper.GetHostFromUrl(value), out addr))
		{
			return false;
		}
		if (addr.AddressFamily != AddressFamily.InterNetworkV6)
		{
			return false;
		}
		// IPAddress.ToString returns the compressed form, so a host written as 0:0:0:0:0:0:0:1
		// also equals "::1".
		if (addr.ToString().Equals("::1"))
		{
			return true;
		}
		return false;
	}
}

/// <summary>
/// Measures idle time against a fixed period: the clock starts at construction, Touch restarts it,
/// and HasExpired reports whether more than the period has passed since the last start. Using
/// UtcNow keeps local time-zone and daylight-saving shifts out of the measure.
/// </summary>
public class ExpiryTimer
{
	public ExpiryTimer(int milliseconds)
	{
		m_delta = new TimeSpan(0, 0, 0, 0, milliseconds);
		m_lastTick = DateTime.UtcNow;
	}

	public void Touch()
	{
		m_lastTick = DateTime.UtcNow;
	}

	public bool HasExpired()
	{
		// The test is strict: with 500 ms, a check exactly 500 ms after the last Touch is false
		// and one at 501 ms is true; a negative period is expired at once.
		return DateTime.UtcNow - m_lastTick > m_delta;
	}

	private readonly TimeSpan m_delta;
	private DateTime m_lastTick;
}
