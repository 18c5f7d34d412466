/*
 * Presents an HttpWebResponse through HttpResponseBase, exposing only its body stream and status
 * code; HttpRequestAdapter.GetResponse creates these, and nothing here closes the response.
 */
namespace ActiveDirectoryAuthentication {
    using GisLogging;
    using System.IO;
    using System.Net;

    public class HttpResponseAdapter : HttpResponseBase {
        private readonly HttpWebResponse response;

        public HttpResponseAdapter(HttpWebResponse response) {
            this.response = response;
        }

        public Stream GetResponseStream() {
            return this.response.GetResponseStream();
        }

        public HttpStatusCode GetStatusCode() {
            return this.response.StatusCode;
        }
    }
}
