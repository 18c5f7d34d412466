using System.IO;
using System.Net;

namespace Gardalor
{
    /// <summary>
    /// An HTTP request to the server, sent directly or through the push channel.
    /// </summary>
    public interface IWebRequest
    {
        string Method { get; set; }

        long ContentLength { get; set; }

        bool KeepAlive { get; set; }

        bool AllowAutoRedirect { get; set; }

        string Accept { get; set; }

        string UserAgent { get; set; }

        bool PreAuthenticate { get; set; }

        ICredentials Credentials { get; set; }

        IWebResponse GetResponse();

        Stream GetRequestStream();

        void Abort();

        void Close();
    }
}
