// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: one SSDP
// message (an HTTP-like start line and headers, carried in a UDP datagram).
using System;
using System.Collections.Generic;
using System.Text;

namespace Rssdp.Infrastructure
{
    internal sealed class SsdpMessage
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private SsdpMessage(string startLine)
        {
            StartLine = startLine;
        }

        public string StartLine { get; }

        /// <summary>
        /// An answer to a search ("HTTP/1.1 200 OK").
        /// </summary>
        public bool IsSearchResponse => StartLine.StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase)
                                        && StartLine.IndexOf(" 200", StringComparison.Ordinal) > 0;

        public bool IsNotify => StartLine.StartsWith("NOTIFY ", StringComparison.OrdinalIgnoreCase);

        public string this[string header]
        {
            get
            {
                string value;
                return _headers.TryGetValue(header, out value) ? value : null;
            }
        }

        /// <summary>
        /// The max-age of CACHE-CONTROL; zero when the message gives none.
        /// </summary>
        public TimeSpan MaxAge
        {
            get
            {
                var cacheControl = this["CACHE-CONTROL"];
                if (cacheControl == null)
                    return TimeSpan.Zero;

                foreach (var directive in cacheControl.Split(','))
                {
                    var parts = directive.Split('=');
                    int seconds;
                    if (parts.Length == 2 && parts[0].Trim().Equals("max-age", StringComparison.OrdinalIgnoreCase)
                        && int.TryParse(parts[1].Trim(), out seconds))
                        return TimeSpan.FromSeconds(seconds);
                }
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Null when the datagram holds no start line.
        /// </summary>
        public static SsdpMessage Parse(byte[] datagram)
        {
            var lines = Encoding.UTF8.GetString(datagram).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length == 0 || lines[0].Trim().Length == 0)
                return null;

            var message = new SsdpMessage(lines[0].Trim());
            for (int i = 1; i < lines.Length && lines[i].Length > 0; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                    message._headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            return message;
        }
    }
}
