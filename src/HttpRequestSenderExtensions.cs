/*
 * Extension methods on WebRequestClient that add Basic authorization headers and send HTTP
 * requests with a two-address fallback. Each request method first calls the client with
 * ServerUrls.LocalUrl. If that call throws and ExternalUrl is non-empty, it logs a debug message
 * through LocalUrlLogger and repeats the same call against ExternalUrl. If ExternalUrl is null or
 * empty, the original exception is rethrown. Only thrown exceptions trigger the fallback, so a
 * response with an error status from the local address is returned as is.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config.Services;

public static class HttpRequestSenderExtensions
{
	public static void AddAuthorization2(this WebRequestClient httpClientService, AuthInfo authInfo)
	{
		// A null authInfo is rejected before any header is touched, so a failed call leaves
		// Headers unchanged.
		if (authInfo == null)
			throw new ArgumentNullException(nameof(authInfo));

		var login = authInfo.UserName;
		// The password comes from GetActualPassword rather than from a field read straight off
		// authInfo, unlike the login on the line above.
		var password = AuthInfoExtensions.GetActualPassword(authInfo);
		var authorizationString = AuthHeaderBuilder.BuildBasicAuthHeader(login, password);
		httpClientService.Headers.Add(HttpRequestHeader.Authorization, authorizationString);
	}

	public static void AddAuthorization(this WebRequestClient httpRequestSender, BasicAuthorizationCredentials basicAuthorizationCredentials)
	{
	    // Unlike AddAuthorization2, the credentials' Login and Password are passed to the header
	    // builder exactly as stored.
	    if (basicAuthorizationCredentials == null)
	        throw new ArgumentNullException(nameof(basicAuthorizationCredentials));

        var login = basicAuthorizationCredentials.Login;
	    var password = basicAuthorizationCredentials.Password;
        var authorizationString = AuthHeaderBuilder.BuildBasicAuthHeader(login, password);
	    httpRequestSender.Headers.Add(HttpRequestHeader.Authorization, authorizationString);
	}


	public static async Task<HttpResponseMessage> GetWithFallbackAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls, CancellationToken cancellationToken)
	{
		// Any exception from the local attempt counts as a failure, including one raised by
		// cancellation; the same token is then passed to the external attempt.
		try
		{
			return await httpRequestSender.GetAsync(serverUrls.LocalUrl, cancellationToken);
		}
		catch (Exception ex)
		{
			// ExceptionDispatchInfo rethrows the original exception with its stack trace kept.
			// When ExternalUrl is set, the catch block ends normally and control falls through to
			// the external attempt.
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
		// Logging happens only on the fallback path, after the local failure has been swallowed.
		LogFailedToConnect(httpRequestSender, serverUrls);
		// The external attempt is not wrapped, so its result or exception goes straight to the
		// caller and the local exception is dropped.
		return await httpRequestSender.GetAsync(serverUrls.ExternalUrl, cancellationToken);
	}

	public static async Task<HttpResponseMessage> PutWithFallbackAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls, HttpContent content, CancellationToken cancellationToken)
	{
		try
		{
			// The same HttpContent object is passed to both the local and the external attempt.
			return await httpRequestSender.PutAsync(serverUrls.LocalUrl, content, cancellationToken);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
        LogFailedToConnect(httpRequestSender, serverUrls);
		return await httpRequestSender.PutAsync(serverUrls.ExternalUrl, content, cancellationToken);
	}

	public static async Task<HttpResponseMessage> PostWithFallbackAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls, HttpContent content, CancellationToken cancellationToken)
	{
		try
		{
			return await httpRequestSender.PostAsync(serverUrls.LocalUrl, content, cancellationToken);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
		LogFailedToConnect(httpRequestSender, serverUrls);
		return await httpRequestSender.PostAsync(serverUrls.ExternalUrl, content, cancellationToken);
	}

	public static async Task<HttpResponseMessage> PatchWithFallbackAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls, HttpContent content, CancellationToken cancellationToken)
	{
		try
		{
			return await httpRequestSender.PatchAsync(serverUrls.LocalUrl, content, cancellationToken);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
        LogFailedToConnect(httpRequestSender, serverUrls);
        return await httpRequestSender.PatchAsync(serverUrls.ExternalUrl, content, cancellationToken);
	}

	/// <summary>
	/// Sends a DELETE request, with no body, to each address in turn.
	/// </summary>
	public static async Task<HttpResponseMessage> DeleteWithFallbackAsync(this WebRequestClient httpClientService, ServerUrls serverUrls, CancellationToken cancellationToken)
	{
		try
		{
			// The fallback to ExternalUrl here only runs when this local call throws.
			return await httpClientService.DeleteAsync(serverUrls.LocalUrl, cancellationToken);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
        LogFailedToConnect(httpClientService, serverUrls);
        return await httpClientService.DeleteAsync(serverUrls.ExternalUrl, cancellationToken);
	}

    public static async Task<HttpResponseMessage> DeleteWithContentFallbackAsync(this WebRequestClient httpClientService, ServerUrls serverUrls, HttpContent content, CancellationToken cancellationToken)
    {
        try
        {
            // Same as DeleteWithFallbackAsync, but the given content is sent with both attempts.
            return await httpClientService.DeleteAsync(serverUrls.LocalUrl, content, cancellationToken);
        }
        catch (Exception ex)
        {
            if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
                ExceptionDispatchInfo.Capture(ex).Throw();
        }
        LogFailedToConnect(httpClientService, serverUrls);
        return await httpClientService.DeleteAsync(serverUrls.ExternalUrl, content, cancellationToken);
    }

    public static async Task<Stream> GetStreamAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls)
	{
		try
		{
			// The argument is a single URL rather than ServerUrls, so this resolves to the
			// client's own method and does not recurse. No cancellation token is used on either
			// attempt.
			return await httpRequestSender.GetStreamAsync(serverUrls.LocalUrl);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
        LogFailedToConnect(httpRequestSender, serverUrls);
        return await httpRequestSender.GetStreamAsync(serverUrls.ExternalUrl);
	}

	public static async Task<string> GetStringWithFallbackAsync(this WebRequestClient httpRequestSender, ServerUrls serverUrls, CancellationToken cancellationToken)
	{
		try
		{
			// The whole body is read as a string. A failure while reading it therefore also
			// triggers the external attempt.
			return await httpRequestSender.GetStringAsync(serverUrls.LocalUrl, cancellationToken);
		}
		catch (Exception ex)
		{
			if (string.IsNullOrEmpty(serverUrls.ExternalUrl))
				ExceptionDispatchInfo.Capture(ex).Throw();
		}
        LogFailedToConnect(httpRequestSender, serverUrls);
        return await httpRequestSender.GetStringAsync(serverUrls.ExternalUrl, cancellationToken);
    }

    private static void LogFailedToConnect(WebRequestClient httpClientService, ServerUrls serverUrls)
    {
        // The message names both addresses, so the debug log shows which pair was involved in each
        // fallback.
        httpClientService.LocalUrlLogger.LogDebug("Failed to connect to the local address " + serverUrls.LocalUrl + ", We try to external address " + serverUrls.ExternalUrl);
    }
}
