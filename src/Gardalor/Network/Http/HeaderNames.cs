using System.Net;
using System.Text;

namespace Gardalor.Network.Http
{
    /// <summary>
    /// The header names of HttpRequestHeader as they stand in a request ("Content-Type" for
    /// ContentType), which HttpProxySender compares and sets.
    /// </summary>
    public static class HeaderNames
    {
        public static string GetHeaderName(HttpRequestHeader header)
        {
            switch (header)
            {
                case HttpRequestHeader.ContentMd5:
                    return "Content-MD5";
                case HttpRequestHeader.Te:
                    return "TE";
            }

            // Each capital after the first starts a new word: IfModifiedSince gives If-Modified-Since.
            var name = header.ToString();
            var result = new StringBuilder(name.Length + 4);
            for (var i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]))
                {
                    result.Append('-');
                }
                result.Append(name[i]);
            }
            return result.ToString();
        }
    }
}
