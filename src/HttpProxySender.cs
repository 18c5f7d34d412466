/*
 * Forwards the request held in a ClientSession to another server and copies that server's reply
 * into the session's response. ProxyAsync copies the forwardable headers onto one WebRequestClient
 * and joins the request path, or an override command, to both base URLs. It then picks a sender by
 * HTTP method. Each sender buffers the body where there is one, calls the matching
 * WithFallbackAsync helper and passes the reply to WriteResponseAsync. Any exception on this path
 * is logged and reported as a false return.
 */
using Gardalor;
using Gardalor.Action_;
using Gardalor.ClientServer;
using Gardalor.Log;
using Gardalor.Network;
using Gardalor.Network.Http;
using Gardalor.Rest.Exceptions;
using Gardalor.Util;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
public class HttpProxySender
{
	private readonly ClientSession _clientSession;
	/// <summary>
	/// Created once per sender. AssignHeaders adds to its Headers on each ProxyAsync call, and
	/// nothing here clears them.
	/// </summary>
	private readonly WebRequestClient _webClient;

	public HttpProxySender(ClientSession serverResponse)
	{
		_clientSession = serverResponse;
		_webClient = new WebRequestClient();
	}

	public async Task<bool> ProxyAsync(ServerUrls serverUrls, string serverCommand = null)
	{
		try
		{
			var request = _clientSession.Request;
			AssignHeaders(request, _webClient);

			// A null serverCommand falls back to the request path, so "/items/5" is joined to both
			// the local and the external base URL.
			string serverCommandForward = serverCommand ?? request.Path;
			string localHost = serverUrls.LocalUrl.CombineUrl(serverCommandForward);
			string externalHost = serverUrls.ExternalUrl.CombineUrl(serverCommandForward);
			var serverUrlsForward = new ServerUrls(localHost, externalHost);

			// The match ignores case, so "GET" maps to Get. The parse result is not checked; on
			// failure TryParse leaves the enum's default value.
			Enum.TryParse(request.HttpMethod, true, out HttpRequestMethod requestMethod);

			switch (requestMethod)
			{
				case HttpRequestMethod.Get:
					await SendGetAsync(serverUrlsForward);
					break;
				case HttpRequestMethod.Put:
					await SendPutAsync(serverUrlsForward);
					break;
				case HttpRequestMethod.Delete:
					await SendDeleteAsync(serverUrlsForward);
					break;
				case HttpRequestMethod.Patch:
					await SendPatchAsync(serverUrlsForward);
					break;
				case HttpRequestMethod.Post:
					await SendPostAsync(serverUrlsForward);
					break;
				default:
					// Any method without a case ends here. The catch below turns this exception
					// into a false return instead of letting it escape.
					throw new RestNotFoundException();
			}
		}
		catch (Exception ex)
		{
			// This catch covers header copying, body reading, sending and writing the reply alike.
			LogHost.GetLogger2("HttpProxySender").LogException(ex, "Error proxing HTTP request.");
			return false;
		}

		return true;
	}

	private async Task SendGetAsync(ServerUrls serverUrls)
	{
		HttpResponseMessage responseMessage = await HttpRequestSenderExtensions.GetWithFallbackAsync(_webClient, serverUrls, CancellationToken.None);
		await WriteResponseAsync(responseMessage);
	}

	private async Task SendPutAsync(ServerUrls serverUrls)
	{
		HttpContent content = await BuildRequestBodyAsync();
		HttpResponseMessage responseMessage = await HttpRequestSenderExtensions.PutWithFallbackAsync(_webClient, serverUrls, content, CancellationToken.None);
		await WriteResponseAsync(responseMessage);
	}

	private async Task SendDeleteAsync(ServerUrls serverUrls)
	{
		HttpContent content = await BuildRequestBodyAsync();
		HttpResponseMessage responseMessage = await HttpRequestSenderExtensions.DeleteWithContentFallbackAsync(_webClient, serverUrls, content, CancellationToken.None);
		await WriteResponseAsync(responseMessage);
	}

	private async Task SendPatchAsync(ServerUrls serverUrls)
	{
		HttpContent content = await BuildRequestBodyAsync();
		HttpResponseMessage responseMessage = await HttpRequestSenderExtensions.PatchWithFallbackAsync(_webClient, serverUrls, content, CancellationToken.None);
		await WriteResponseAsync(responseMessage);
	}

	private async Task SendPostAsync(ServerUrls serverUrls)
	{
		HttpContent content = await BuildRequestBodyAsync();
		HttpResponseMessage responseMessage = await HttpRequestSenderExtensions.PostWithFallbackAsync(_webClient, serverUrls, content, CancellationToken.None);
		await WriteResponseAsync(responseMessage);
	}

	/// <summary>
	/// Reads the whole request body into memory and wraps it as HttpContent for the PUT, DELETE,
	/// PATCH and POST senders.
	/// </summary>
	private async Task<HttpContent> BuildRequestBodyAsync()
	{
		var request = _clientSession.Request;

		HttpContent content;
		var contentEncoding = ContentEncoding.Identity;

		// Content-Encoding is parsed ignoring case, so "gzip" selects Gzip. If the value does not
		// parse, TryParse overwrites contentEncoding with the enum's default value, which need not
		// be Identity.
		string encodingValue = request.Headers[HeaderNames.GetHeaderName(HttpRequestHeader.ContentEncoding)];
		if (encodingValue != null)
			Enum.TryParse(encodingValue, true, out contentEncoding);

		if (contentEncoding == ContentEncoding.Gzip)
		{
			// Gzip bytes are passed on unchanged, and the header is set on the content so the
			// target still sees them as compressed.
			content = await CreateGzipContentAsync(request);
		}
		else
		{
			content = await CopyToByteContentAsync(request);
		}

		string contentTypeValue = request.ContentType;
		string headerKey = HeaderNames.GetHeaderName(HttpRequestHeader.ContentType);

		// A missing content type is skipped; Add throws if the value is unusable, which ProxyAsync
		// logs and turns into false.
		if (!string.IsNullOrEmpty(contentTypeValue))
			content.Headers.Add(headerKey, contentTypeValue);

		return content;
	}

	/// <summary>
	/// An empty input stream yields a zero-length ByteArrayContent.
	/// </summary>
	private static async Task<HttpContent> CopyToByteContentAsync(IEndpointInfo request)
	{
		using (var memoryStream = new MemoryStream())
		{
			await request.InputStream.CopyToAsync(memoryStream);
			return new ByteArrayContent(memoryStream.ToArray());
		}
	}

	private static async Task<HttpContent> CreateGzipContentAsync(IEndpointInfo request)
	{
		HttpContent content = await CopyToByteContentAsync(request);

		string headerKey = HeaderNames.GetHeaderName(HttpRequestHeader.ContentEncoding);
		string headerValue = EnumText.ToText(ContentEncoding.Gzip);
		content.Headers.Add(headerKey, headerValue);
		return content;
	}

	private async Task WriteResponseAsync(HttpResponseMessage responseMessage)
	{
		var request = _clientSession.Request;
		var response = _clientSession.Response;
		// The request body has already been read by this point, so its stream is closed before the
		// reply is handled.
		request.InputStream.Close();

		// The whole reply is buffered so ContentLength64 can be set before any body bytes are
		// written.
		byte[] bodyData = await responseMessage.Content.ReadAsByteArrayAsync();

		var mediaType = responseMessage.Content.Headers.ContentType;

		if (mediaType != null)
			response.ContentType = mediaType.MediaType;
		// The upstream status is copied as its number, for example NotFound becomes 404.
		response.StatusCode = (int)responseMessage.StatusCode;
		response.ContentEncoding = Encoding.UTF8;
		response.ContentLength64 = bodyData.Length;

		await response.OutputStream.WriteAsync(bodyData, 0, bodyData.Length);
	}

	/// <summary>
	/// Copies only non-empty values, and only for headers that IsForwardableHeader lets through.
	/// </summary>
	private static void AssignHeaders(IEndpointInfo request, WebRequestClient headers)
	{
		foreach (string key in request.Headers.AllKeys.Where(IsForwardableHeader))
		{
			string value = request.Headers[key];
			if (!string.IsNullOrEmpty(value))
			{
				headers.Headers.Add(key, value);
			}
		}
	}

	/// <summary>
	/// String == compares ordinally and is case-sensitive, so a key differing only in letter case
	/// from the name GetHeaderName returns gets forwarded. Content-Type is left out here because
	/// BuildRequestBodyAsync sets it on the body content instead.
	/// </summary>
	private static bool IsForwardableHeader(string key)
	{
		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Accept))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Connection))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.ContentLength))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.ContentType))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Date))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Expect))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Host))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.IfModifiedSince))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Range))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.Referer))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.TransferEncoding))
			return false;

		if (key == HeaderNames.GetHeaderName(HttpRequestHeader.UserAgent))
			return false;

		return true;
	}
}
