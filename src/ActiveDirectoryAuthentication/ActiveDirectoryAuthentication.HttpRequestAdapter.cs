/*
 * Presents one HttpWebRequest through the HttpRequestBase interface, so callers use get and set
 * methods instead of the framework class. The constructor builds the target address once. Every
 * getter and setter then forwards to that same request object. GetResponse wraps the framework
 * response in an HttpResponseAdapter, and Abort is the only call that stops the request.
 */
namespace ActiveDirectoryAuthentication {
    using GisLogging;
    using System;
    using System.IO;
    using System.Net;

    public class HttpRequestAdapter : HttpRequestBase {
        private readonly HttpWebRequest request;

        public HttpRequestAdapter(Gardalor.RealTimeFrameProviding.ConnectionParameters connectionParameters, string path) {
            Uri uri = new Uri(connectionParameters.Address + path);
            // The as cast yields null for any scheme that does not produce an HttpWebRequest, and
            // every later member would then throw NullReferenceException.
            this.request = WebRequest.Create(uri) as HttpWebRequest;
        }

        public string GetMethod() {
            return this.request.Method;
        }

        public void SetMethod(string value) {
            this.request.Method = value;
        }

        public string GetContentType() {
            return this.request.ContentType;
        }

        public void SetContentType(string value) {
            this.request.ContentType = value;
        }

        public long GetContentLength() {
            return this.request.ContentLength;
        }

        public void SetContentLength(long value) {
            this.request.ContentLength = value;
        }

        public HttpResponseBase GetResponse() {
            // HttpWebRequest.GetResponse throws WebException for error status codes, so only
            // responses it returns normally get wrapped.
            return new HttpResponseAdapter((HttpWebResponse)this.request.GetResponse());
        }

        public Stream GetRequestStream() {
            return this.request.GetRequestStream();
        }

        public void Abort() {
            this.request.Abort();
        }

        /// <summary>
        /// Close releases nothing; Abort is the call that cancels the request.
        /// </summary>
        public void Close() {
        }

        public bool GetKeepAlive() {
            return this.request.KeepAlive;
        }

        public void SetKeepAlive(bool value) {
            this.request.KeepAlive = value;
        }

        public bool GetAllowAutoRedirect() {
            return this.request.AllowAutoRedirect;
        }

        public void SetAllowAutoRedirect(bool value) {
            this.request.AllowAutoRedirect = value;
        }

        public string GetAccept() {
            return this.request.Accept;
        }

        public void SetAccept(string value) {
            this.request.Accept = value;
        }

        public string GetUserAgent() {
            return this.request.UserAgent;
        }

        public void SetUserAgent(string value) {
            this.request.UserAgent = value;
        }

        public bool GetPreAuthenticate() {
            return this.request.PreAuthenticate;
        }

        public void SetPreAuthenticate(bool value) {
            this.request.PreAuthenticate = value;
        }

        public ICredentials GetCredentials() {
            return this.request.Credentials;
        }

        public void SetCredentials(ICredentials value) {
            this.request.Credentials = value;
        }
    }
}
