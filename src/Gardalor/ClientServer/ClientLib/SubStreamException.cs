/*
 * Declares an exception type whose four constructors pass their arguments straight to
 * GardalorException, including the protected serialization constructor used when an instance is
 * deserialized.
 */
namespace Gardalor.ClientServer.ClientLib
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [GardalorSerializable]
    public class SubStreamException : GardalorException
    {
        public SubStreamException()
        {
        }

        public SubStreamException(string message)
            : base(message)
        {
        }

        public SubStreamException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected SubStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
