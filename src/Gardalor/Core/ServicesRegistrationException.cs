/*
 * Exception type raised when startup stages run out of order or the root module is registered
 * twice. Like ServiceResolveException, it derives from GardalorException and keeps the protected
 * constructor that serialization needs.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Core
{
    [Serializable]
    [GardalorSerializable]
    public class ServicesRegistrationException : GardalorException
    {
        public ServicesRegistrationException()
        {
        }

        public ServicesRegistrationException(string message)
            : base(message)
        {
        }

        public ServicesRegistrationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServicesRegistrationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
