/*
 * Exception for failed HTTP sends that can wrap a WebException and expose its status.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Gardalor.Network.Http
{
    [Serializable]
    [GardalorSerializable]
    public class HttpRequestSenderException : GardalorException
    {
        /// <summary>
        /// Keeps its default value unless built by the WebException constructor, which copies the
        /// inner status.
        /// </summary>
        public WebExceptionStatus Status;

        internal HttpRequestSenderException() {}

        internal HttpRequestSenderException(string message) : base(message) {}

        internal HttpRequestSenderException(string message, WebException inner) : base(message, inner)
        {
            Status = inner.Status;
        }

        protected HttpRequestSenderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
