/*
 * Turns the text after the first '?' of a URL into a dictionary of lowercased keys and decoded
 * values. ProcessParam does the decoding, and any error is logged, keeping what was built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class QueryStringParser
{
    private static string ProcessParam(String value)
    {
        var strOLD = value;
        try
        {
            // '+' must become a space before unescaping, since UnescapeDataString leaves '+' as
            // is; an encoded %2B still decodes to '+'.
            value = value.Replace("+", " ");

            return Uri.UnescapeDataString(value).Trim().Replace("\"", "");
        }
        catch (Exception exp)
        {
            LogHost.LogException(exp, "Error in ProcessParam in HttpRequestParamsParser");

            return strOLD;
        }
    }

    /// <summary>
    ///     Разбить запрос по параметрам.
    /// </summary>
    /// <param name="url">Ссылка.</param>
    public static Dictionary<String, String> ParseQuery(String url)
    {
        var d = new Dictionary<String, String>();
        try
        {
            var idx = url.IndexOf('?');
            if(idx == -1)
                return d;
            url = url.Substring(idx + 1, url.Length - idx - 1);

            if (!String.IsNullOrEmpty(url))
            {
                // A query with neither '&' nor '=', such as "?debug", becomes one decoded key with
                // a null value.
                if (url.Contains('&') || url.Contains('='))
                {
                    var l = url.Split(new [] { '&' });
                    var s = new[] { '=' };
                    foreach (var pairs in l)
                    {
                        // Segments without '=', like "x" in "a=1&x", are dropped.
                        if (pairs.Contains('='))
                        {
                            // The limit of 2 keeps later '=' in the value: "a=b=c" gives key "a",
                            // value "b=c".
                            var p = pairs.Split(s, 2);
                            var key = ProcessParam(p[0]).ToLowerInvariant();
                            // The first occurrence wins: "?A=1&a=2" keeps "a" as "1".
                            if (!d.ContainsKey(key))
                                d.Add(key, p.Length > 1 ? ProcessParam(p[1]) : null);
                        }
                    }
                }
                else
                {
                    d.Add(ProcessParam(url), null);
                }
            }
        }
        catch (Exception exp)
        {
            LogHost.LogException(exp, "Error in ParseQuery");
        }
        return d;
    }
}
