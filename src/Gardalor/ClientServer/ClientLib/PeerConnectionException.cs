/*
 * Exception type for failures connecting to a peer. It derives from GardalorException and carries
 * both serialization attributes. It has the usual four constructors, including the protected
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.ClientLib
{
    /// <summary>
    /// Ошибка подключения к пиру
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PeerConnectionException : GardalorException
    {
        public PeerConnectionException()
        {
        }

        public PeerConnectionException(string message) : base(message)
        {
        }

        public PeerConnectionException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PeerConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
