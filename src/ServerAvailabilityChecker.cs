/*
 * Probes a URL with a HEAD request that does not follow redirects. The server counts as available
 * only if a response arrives within 500 ms. Any error is logged and reported as false.
 */
using System;
using System.Net;
using System.Threading.Tasks;

/// <summary>
/// Предоставляет методы для проверки доступности сервера
/// </summary>
internal static class ServerAvailabilityChecker
{
    public static async Task<bool> IsServerAvailableAsync(string url)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.AllowAutoRedirect = false;
        request.Method = "HEAD";
        request.Timeout = 500;

        try
        {
            var responseTask = request.GetResponseAsync();
            // Races the response against a 500 ms delay. On timeout the request is aborted, so
            // awaiting the response then throws and the method returns false.
            if (await Task.WhenAny(responseTask, Task.Delay(request.Timeout)) != responseTask)
                request.Abort();
            using (var response = await responseTask)
                return response != null;
        }
        catch (Exception exception)
        {
            Logging.Logger.LogInfoException(exception, "Error sending a request to verify the server");
        }

        return false;
    }
}
