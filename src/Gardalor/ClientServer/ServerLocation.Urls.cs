using System;

using Gardalor;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Where a server is reached: its local and external urls over HTTP and HTTPS.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ServerLocation
	{
		public ServerLocation(string httpUrl, string httpsUrl, string httpExternalUrl, string httpsExternalUrl)
		{
			HttpUrl = httpUrl;
			HttpsUrl = httpsUrl;
			HttpExternalUrl = httpExternalUrl;
			HttpsExternalUrl = httpsExternalUrl;
		}

		public string HttpUrl { get; }

		public string HttpsUrl { get; }

		public string HttpExternalUrl { get; }

		public string HttpsExternalUrl { get; }
	}
}
