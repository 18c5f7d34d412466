using System;
using System.Runtime.Serialization;

namespace Gardalor.ServerUpdate.Exceptions
{
    /// <summary>
    /// Base exception of the server update code; it derives from GardalorException so callers can
    /// catch either type.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerUpdateException : GardalorException
    {
        public ServerUpdateException()
        {
        }

        public ServerUpdateException(string message) : base(message)
        {
        }

        public ServerUpdateException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor, needed because the type is marked Serializable.
        /// </summary>
        protected ServerUpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
