/*
 * Sends page-view hits to Google Analytics in the background, using one of two fixed parameter
 * sets: one for steps and one for the app. The static constructor builds both sets with a client
 * id that is read from a file, or created and written to it. It also decides once whether sending
 * is enabled. SendStepInfo and SendAppInfo copy a set, and SendAnalyticsInfo adds title fields and
 * starts SendAsync on the thread pool. A shared in-flight counter makes new hits be dropped while
 * it is above the limit, and send errors are logged rather than passed to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;

public class AnalyticsTracker
{
    /// <summary>
    /// Cached client id, where Guid.Empty means it is not loaded yet, so the property below fills
    /// it on first use.
    /// </summary>
    private static Guid s_clientId = Guid.Empty;
    /// <summary>
    /// Number of SendAsync calls currently running, changed only through Interlocked because the
    /// sends run on thread-pool threads.
    /// </summary>
    private static long s_tasksInProcess;
    private const long MAX_TASKS_IN_PROCESS = 50;
    private const string GoogleAnalyticsCollect = "http://www.google-analytics.com/collect";
    private static readonly bool s_noSendAnalytics;
    private static readonly Dictionary<string, string> s_analyticsStep;
    private static readonly Dictionary<string, string> s_analyticsApp;

    /// <summary>
    /// Returns the cached id, otherwise parses the id file, and if the file is missing or
    /// unparsable it generates a new Guid and saves it so later runs reuse the same id.
    /// </summary>
    private static Guid s_идентификаторКлиента
    {
        get
        {
            if (s_clientId == Guid.Empty)
            {
                if (System.IO.File.Exists(FileNames.AnalyticsIdPath))
                {
                    try
                    {
                        s_clientId = Guid.Parse(System.IO.File.ReadAllText(FileNames.AnalyticsIdPath));
                        return s_clientId;
                    }
                    catch (System.Exception)
                    {
                        // the stored id is unreadable, a new one is created below
                    }
                }

                s_clientId = Guid.NewGuid();
                System.IO.File.WriteAllText(FileNames.AnalyticsIdPath, s_clientId.ToString());
            }

            return s_clientId;
        }
    }

    static AnalyticsTracker()
    {
        s_clientId = Guid.Empty;

        // The "cid" value is taken here, so both sets share one id and the id file is read or
        // written during type initialization.
        s_analyticsStep = new Dictionary<string, string>
        {
            {"v", "1"},
            {"t", "pageview"},
            {"tid", "UA-XXXXXXXX-1"},
            {"cid", s_идентификаторКлиента.ToString()},
            {"ev", "1"}
        };

        s_analyticsApp = new Dictionary<string, string>
        {
            {"v", "1"},
            {"t", "pageview"},
            {"tid", "UA-XXXXXXXX-2"},
            {"cid", s_идентификаторКлиента.ToString()},
            {"ev", "1"}
        };

        // Sending is enabled only when no "disableAnalytics" file sits beside the executable and
        // the app runs in legacy mode; otherwise the flag blocks every send.
        if (!System.IO.File.Exists(System.IO.Path.Combine(FileNames.ExecutableDirectoryPath, "disableAnalytics")) &&
            AppEnvironment.IsLegacyMode)
        {
            ErrorLogger.Log("UserExperience").LogInfo("Включена функция отправки GoogleAnalytics.");
        }
        else
        {
            s_noSendAnalytics = true;
        }
    }

    public static void SendStepInfo(string subFolder)
    {
        try
        {
            // A copy is needed because SendAnalyticsInfo adds keys, and Dictionary.Add on the
            // shared set would throw on the second call, when "dh" already exists.
            var parameters = s_analyticsStep.ToDictionary(info => info.Key, info => info.Value);
            SendAnalyticsInfo(subFolder, parameters);
        }
        catch (System.Exception ex)
        {
            ex.LogException("Error while send STEP info to google analytics");
        }
    }

    public static void SendAppInfo(string title)
    {
        try
        {
            var parameters = s_analyticsApp.ToDictionary(info => info.Key, info => info.Value);
            SendAnalyticsInfo(title, parameters);
        }
        catch(System.Exception ex)
        {
            ex.LogException("Error while send APP info to google analytics");
        }
    }

    private static void SendAnalyticsInfo(string title, Dictionary<string, string> parameters)
    {
        if (!AppEnvironment.IsLegacyMode || s_noSendAnalytics)
        {
            return;
        }

        if (IsTasksLong())
        {
            return;
        }

        // For a title "Reports" this gives dh=Reports and dp=/Reports.
        parameters.Add("dh", title);
        parameters.Add("dp", $"/{title}");
        parameters.Add("dt", SiteInfo.PageInfo.ProductName);

        // Not awaited, so the caller returns at once and failures surface only in the log.
        Task.Run(() => SendAsync(parameters));
    }

    private static bool IsTasksLong()
    {
        // Strictly greater, so at exactly 50 in flight one more send is still started.
        if (Interlocked.Read(ref s_tasksInProcess) > MAX_TASKS_IN_PROCESS)
        {
            return true;
        }

        return false;
    }

    private static async Task SendAsync(Dictionary<string, string> parameters)
    {
        try
        {
            using (var gaClient = new HttpClient())
            {
                var content = new FormUrlEncodedContent(parameters.ToList());
                Interlocked.Increment(ref s_tasksInProcess);

                var responseMessage = await gaClient.PostAsync(GoogleAnalyticsCollect, content).ConfigureAwait(false);
                // Any status other than 200 is turned into an exception so the catch below logs
                // it.
                if (responseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new GardalorException($"GoogleAnalytics, StatusCode: {responseMessage.StatusCode}");
                }
            }
        }
        catch (System.Exception ex)
        {
            ex.LogException("GoogleAnalytics: Не удалось отправить данные");
        }
        finally
        {
            Interlocked.Decrement(ref s_tasksInProcess);
        }
    }
}
