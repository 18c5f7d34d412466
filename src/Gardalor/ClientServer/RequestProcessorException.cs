/*
 * Declares a serializable exception for request processing, derived from WebServerException, with
 * the usual constructors: none, message, message with inner exception, and the protected one
 * serialization uses.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class RequestProcessorException : WebServerException
    {
        public RequestProcessorException()
        {
        }

        public RequestProcessorException(string message) : base(message)
        {
        }

        public RequestProcessorException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RequestProcessorException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
