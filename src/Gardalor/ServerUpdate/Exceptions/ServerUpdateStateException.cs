/*
 * Declares a serializable exception derived from ServerUpdateException, so a handler that catches
 * that type or GardalorException also catches this one. Its constructors only pass a message, an
 * inner exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ServerUpdate.Exceptions
{
    [Serializable]
    [GardalorSerializable]
    public class ServerUpdateStateException : ServerUpdateException
    {
        public ServerUpdateStateException()
        {
        }

        public ServerUpdateStateException(string message) : base(message)
        {
        }

        public ServerUpdateStateException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ServerUpdateStateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
