/*
 * Checks reachability with a HEAD request that does not follow redirects, returning true for any
 * response that arrives within 500 ms.
 */
using System;
using System.Net;
using System.Threading.Tasks;

internal static class ServerChecker
{
    public static async Task<bool> IsServerAliveAsync(string url)
    {
        var req = (HttpWebRequest)WebRequest.Create(url);
        req.AllowAutoRedirect = false;
        req.Method = "HEAD";
        req.Timeout = 500;
        try
        {
            var responseTask = req.GetResponseAsync();
            // Timeout does not bound GetResponseAsync, so a race with a delay enforces it. Abort
            // makes the awaited task throw, and the catch turns that into false.
            if (await Task.WhenAny(responseTask, Task.Delay(req.Timeout)) != responseTask)
            {
                req.Abort();
            }
            using (var res = await responseTask)
            {
                return res != null;
            }
        }
        catch (Exception ex)
        {
            UpnpLogging.Logger.LogInfoException(ex, "Ошибка при отправке запроса для проверки сервера");
        }
        return false;
    }
}
