using System.IO;
using System.Net;

namespace Gardalor
{
    /// <summary>
    /// The answer to an <see cref="IWebRequest"/>.
    /// </summary>
    public interface IWebResponse
    {
        HttpStatusCode StatusCode { get; }

        Stream GetResponseStream();
    }
}
