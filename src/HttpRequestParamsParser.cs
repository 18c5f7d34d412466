/*
 * Turns the query part of a request string into a dictionary of decoded parameters. ParseQuery
 * splits the text after the first '?' into name/value pairs and runs each part through
 * ProcessParam. Any failure is logged, and whatever was parsed so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class HttpRequestParamsParser
{
    /// <summary>
    /// Maps '+' to a space, percent-decodes, trims and removes double quotes. If decoding throws,
    /// the undecoded input is returned.
    /// </summary>
    private static string ProcessParam(string rawParam)
    {
        var source = rawParam;
        try
        {
            rawParam = rawParam.Replace("+", " ");
            return Uri.UnescapeDataString(rawParam).Trim().Replace("\"", "");
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error in ProcessParam in HttpRequestParamsParser");
            return source;
        }
    }
    
    public static Dictionary<string, string> ParseQuery(string httpRequest)
    {
        var postParameters = new Dictionary<string, string>();

        try
        {
            var queryStartIdx = httpRequest.IndexOf('?');
            if (queryStartIdx == -1)
            {
                return postParameters;
            }
            httpRequest = httpRequest.Substring(queryStartIdx+1, httpRequest.Length - queryStartIdx - 1);

            if (string.IsNullOrEmpty(httpRequest))
            {
                return postParameters;
            }
            if (httpRequest.Contains('&') || httpRequest.Contains('='))
            {
                var paramArr = httpRequest.Split(new[] { '&' });
                var paramSplitChars = new[] { '=' };
                foreach (var param in paramArr)
                {
                    if (!param.Contains('='))
                    {
                        continue;
                    }
                    // Splitting at the first '=' only keeps '=' inside values, so "b=c=d" gives
                    // name "b" and value "c=d".
                    var paramSplit = param.Split(paramSplitChars, 2);
                    var name = ProcessParam(paramSplit[0]).ToLowerInvariant();
                    // Names are lower-cased, so the first of "A=1&a=2" wins and "a" stays "1".
                    if (postParameters.ContainsKey(name))
                    {
                        continue;
                    }
                    postParameters.Add(name, paramSplit.Length > 1 ? ProcessParam(paramSplit[1]) : null);
                }
            }
            else
            {
                // With neither '&' nor '=', the whole query becomes one key with a null value.
                postParameters.Add(ProcessParam(httpRequest), null);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error in ParseQuery");
        }
        return postParameters;
    }
}
