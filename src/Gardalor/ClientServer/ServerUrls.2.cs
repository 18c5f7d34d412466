/*
 * Holds a server's local URL and optional external URL, taken as ready strings, built from host
 * names and ports, or read from a ServerLocation. The protocol argument picks the HTTP or HTTPS
 * variant, and any value other than Http counts as HTTPS. A destination server id can ride along,
 * but equality, hashing and ToString use only the two URLs.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Network;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    [Serializable, GardalorSerializable]
    public class ServerUrls
    {
        public static ServerUrls Empty = new ServerUrls(string.Empty, string.Empty);

        /// <summary>
        /// Marked NonSerialized and left out of Equals and GetHashCode; constructors given no id
        /// leave it Guid.Empty.
        /// </summary>
        [NonSerialized] private Guid _destinationServerId;

        public ServerUrls(string localUrl)
            : this(localUrl, string.Empty)
        {
        }

        public ServerUrls(string localUrl, Guid serverId)
            : this(localUrl, string.Empty, serverId)
        {
        }

        public ServerUrls(string localUrl, string externalUrl)
        {
            LocalUrl = localUrl;
            ExternalUrl = externalUrl;
        }

        public ServerUrls(string localUrl, string externalUrl, Guid destinationServerId)
            : this(localUrl, externalUrl)
        {
            _destinationServerId = destinationServerId;
        }
        /// <summary>
        /// Конструирует url'ы локального сервера
        /// </summary>
        public ServerUrls(string localHostName,
                          int localPort, int localSslPort, NetworkProtocol networkProtocol)
            : this(localHostName, localPort, localSslPort, string.Empty, 0, 0, networkProtocol)
        {
        }

        public ServerUrls(string localHostName, int localHttpPort, int localHttpsPort,
                          string externalHostName, int externalHttpPort, int externalHttpsPort,
                          NetworkProtocol networkProtocol)
        {
            // For example, with Http, 80 and 443 the local port is 80; any other protocol value
            // gives 443.
            int localPort = networkProtocol == NetworkProtocol.Http ? localHttpPort : localHttpsPort;
            int externalPort = networkProtocol == NetworkProtocol.Http ? externalHttpPort : externalHttpsPort;
            LocalUrl = HttpHelper.BuildUrl(localHostName, localPort, networkProtocol);
            // The external URL is empty whenever no external host name is given, whatever the
            // external ports are, so the four-argument constructor always yields an empty external
            // URL.
            ExternalUrl = string.IsNullOrEmpty(externalHostName) ? string.Empty : HttpHelper.BuildUrl(externalHostName, externalPort, networkProtocol);
        }

        public ServerUrls(ServerLocation serverLocation, NetworkProtocol networkProtocol)
        {
            LocalUrl = networkProtocol == NetworkProtocol.Http ? serverLocation.HttpUrl : serverLocation.HttpsUrl;
            ExternalUrl = networkProtocol == NetworkProtocol.Http
                ? serverLocation.HttpExternalUrl
                : serverLocation.HttpsExternalUrl;
            // A null external URL becomes empty so that GetHashCode and ToString can use it.
            if (ExternalUrl == null)
            {
                ExternalUrl = string.Empty;
            }
        }

        public string LocalUrl { get; }

        public string ExternalUrl { get; }

        public Guid DestinationServerId { get { return _destinationServerId; } }

        public override bool Equals(object obj)
        {
            var other = obj as ServerUrls;
            if (other == null)
            {
                return false;
            }
            // Instances that differ only in DestinationServerId compare equal.
            return LocalUrl == other.LocalUrl && ExternalUrl == other.ExternalUrl;
        }

        public override int GetHashCode()
        {
            // XOR of the two string hashes, so equal local and external strings hash to zero.
            return LocalUrl.GetHashCode() ^ ExternalUrl.GetHashCode();
        }

        public override string ToString()
        {
            // Only the local part is printed when there is no external URL.
            if (!string.IsNullOrEmpty(ExternalUrl))
            {
                return "LocalUrl - " + LocalUrl + ";" + Environment.NewLine + "ExternalUrl - " + ExternalUrl;
            }
            return "LocalUrl - " + LocalUrl;
        }
    }
}
