using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.ClientLib
{
    /// <summary>
    /// Exception for incorrect client/server type connection
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class HttpDeniedServerConnectionException : ServerConnectionException
    {
        /// <summary>
        /// The serialization constructor does not restore this field, so SslPort is 0 after
        /// deserialization.
        /// </summary>
        private readonly int _sslPort;

        /// <summary>
        /// Ctor
        /// </summary>
        public HttpDeniedServerConnectionException(int sslPort)
        {
            _sslPort = sslPort;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public HttpDeniedServerConnectionException(string message, int sslPort) : base(message)
        {
            _sslPort = sslPort;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public HttpDeniedServerConnectionException(string message, Exception inner, int sslPort) : base(message, inner)
        {
            _sslPort = sslPort;
        }

        /// <summary>
        /// Ctor for serialization
        /// </summary>
        protected HttpDeniedServerConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Ssl port
        /// </summary>
        public int SslPort
        {
            get { return _sslPort; }
        }
    }
}
