/*
 * Carries an HTTP status code, set once at construction.
 */
using System.Net;

namespace Gardalor.CloudIntegration
{
    public class CloudResponse
    {
        public CloudResponse(HttpStatusCode status)
        {
            this.Status = status;
        }

        public HttpStatusCode Status { get; private set; }
    }
}
