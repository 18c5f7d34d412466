using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.ClientLib
{
    /// <summary>
    /// Exception for server connection
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerConnectionException : GardalorException
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ServerConnectionException()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public ServerConnectionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public ServerConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Ctor for serialization
        /// </summary>
        protected ServerConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
