/*
 * Parses and rebuilds URL strings. It adds a default http scheme where none is given, extracts
 * host, port and protocol through System.Uri, splits address strings into host, port, path and key
 * parts by regex, and joins path segments. Invalid URLs make the public getters throw instead of
 * returning a value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using Gardalor;
using Gardalor.Network;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    public static class UrlHelper
    {
        public const int DefaultHttpPort = 80;
        public const int DefaultHttpsPort = 443;

        private static bool CheckUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            url = CreateWellFormedUrl(url, NetworkProtocol.Http);
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri _))
                return false;

            return true;
        }

        public static string GetAddrPointPart(string addressString, AddrPointPart desiredAddressPart,
            string defaultValue)
        {
            string rstpPrefix = "rtsp://";
            if (addressString.StartsWith(rstpPrefix))
            {
                // For rtsp addresses the scheme and any user:password@ prefix are dropped. With no
                // '@', IndexOf gives -1 and Substring(0) keeps the whole remainder.
                addressString = addressString.Substring(rstpPrefix.Length);
                int creditionalsSeparatorIndex = addressString.IndexOf('@');
                addressString = addressString.Substring(creditionalsSeparatorIndex + 1);
            }

            // Everything from an '@' onward is cut off, so for a non-rtsp user@host only user is
            // left.
            int delimiterIndex = addressString.IndexOf("@", StringComparison.InvariantCultureIgnoreCase);
            if (delimiterIndex != -1)
                addressString = addressString.Substring(0, delimiterIndex);

            Regex rg = new Regex(@"(?<ip>(.+?(?=:|])[]])|[^:]*,|([^:/%]+)):?(?<port>[:\d+]+)?(?<path>/[^%]+)?%?(?<keys>.+)?");
            Match m = rg.Match(addressString);
            string result = null;
            if (desiredAddressPart == AddrPointPart.IpAddress)
                result = m.Groups["ip"].Value;
            else if (desiredAddressPart == AddrPointPart.Port)
                result = m.Groups["port"].Value;
            else if (desiredAddressPart == AddrPointPart.MediaPath)
                result = m.Groups["path"].Value;
            else if (desiredAddressPart == AddrPointPart.KeyOption)
                result = m.Groups["keys"].Value;

            // An empty group, or a part value matched by no branch, gives defaultValue.
            if (string.IsNullOrEmpty(result))
                return defaultValue;
            else return result;
        }

        [Pure]
        public static string GetWellFormedUrlAddress(string url)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                throw new UriFormatException("Incorrect URL: " + url);

            string hostAndPort = GetHostAndPortFromUrl(url);
            NetworkProtocol protocol = GetNetworkProtocolFromUrl(url);
            return CreateWellFormedUrl(hostAndPort, protocol);
        }
        
        [Pure]
        public static string GetHostAndPortFromUrl(string url)
        {
            if (!CheckUrl(url))
                throw new GardalorException("Incorrect URL: " + url);

            url = CreateWellFormedUrl(url, NetworkProtocol.Http);

            Uri uri = new Uri(url);
            string authority = uri.Authority;

            //Fix for url port forwarding feature
            if (uri.Scheme == Uri.UriSchemeHttp && url.EndsWith(":80"))
                authority += ":80";

            if (uri.Scheme == Uri.UriSchemeHttps && url.EndsWith(":443"))
                authority += ":443";

            return authority;
        }
        
        [Pure]
        public static string GetHostFromUrl(string url)
        {
            return GetAddrPointPart(GetHostAndPortFromUrl(url), AddrPointPart.IpAddress, string.Empty);
        }
        
        [Pure]
        public static int GetPortFromUrl(string url, int defaultPort = 8080)
        {
            return int.Parse(GetAddrPointPart(GetHostAndPortFromUrl(url), AddrPointPart.Port, defaultPort.ToString()));
        }

        [Pure]
        public static NetworkProtocol GetNetworkProtocolFromUrl(string url)
        {
            if (!CheckUrl(url))
                throw new GardalorException("Incorrect URL: " + url);

            if (!url.StartsWith("https://"))
                return NetworkProtocol.Http;
            else return NetworkProtocol.Https;
        }

        #region Already obsolated

        [Pure]
        public static string CreateWellFormedUrl(string url, NetworkProtocol creatingProtocol = NetworkProtocol.Http)
        {
            if (url.IndexOf("://", StringComparison.Ordinal) >= 0)
                return url;

            return (creatingProtocol == NetworkProtocol.Http ? Uri.UriSchemeHttp : Uri.UriSchemeHttps) + "://" + url;
        }

        [Pure]
        public static string GetWebSocketUrl(string httpUrl)
        {
            string hostAndPort = GetHostAndPortFromUrl(httpUrl);
            string protocol = httpUrl.StartsWith("https", StringComparison.InvariantCultureIgnoreCase)
                ? "wss"
                : "ws";
            return protocol + "://" + hostAndPort;
        }

        [Pure]
        public static string CombineUrl(this string baseUrl, params string[] relativePaths)
        {
            return relativePaths.Aggregate(baseUrl, CombineUrl);
        }

        [Pure]
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        private static string CombineUrl(string url1, string url2)
        {
            if (url1.Length == 0)
                return url2;
            if (url2.Length == 0)
                return url1;

            url1 = url1.TrimEnd('/', '\\');
            url2 = url2.TrimStart('/', '\\');

            return url1 + '/' + url2;
        }

        #endregion
    }
}
