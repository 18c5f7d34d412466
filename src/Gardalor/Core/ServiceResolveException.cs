/*
 * Exception type raised by ServiceLocator when services are requested before the locator is built
 * or outside the build stage. Its four constructors follow the standard exception pattern, and the
 * protected one restores state during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Core
{
    [Serializable]
    [GardalorSerializable]
    public class ServiceResolveException : GardalorException
    {
        public ServiceResolveException()
        {
        }

        public ServiceResolveException(string message)
            : base(message)
        {
        }

        public ServiceResolveException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServiceResolveException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
