/*
 * Pairs an HTTP status, kept by HttpResponseBase, with a typed payload and the raw text. All three
 * are set once in the constructor.
 */
using System.Net;

namespace Gardalor.CloudIntegration
{
    public class CloudResponse<T> : HttpResponseBase
    {
        public CloudResponse(HttpStatusCode status, T data, string rawData) : base(status)
        {
            Data = data;
            RawData = rawData;
        }

        public T Data { get; private set; }

        public string RawData { get; private set; }
    }
}
