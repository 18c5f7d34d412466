using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.ClientLib
{
    /// <summary>
    /// Exception for server ssl connection
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SslServerConnectionException : ServerConnectionException
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SslServerConnectionException()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public SslServerConnectionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public SslServerConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Ctor for serialization
        /// </summary>
        protected SslServerConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
