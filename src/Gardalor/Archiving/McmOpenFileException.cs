/*
 * Exception type that the MCM reader's constructor throws to wrap whatever error stopped it from
 * opening a file; each constructor passes its arguments straight to GardalorException.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Archiving
{
    [Serializable]
    [GardalorSerializable]
    public class McmOpenFileException : GardalorException
    {
        public McmOpenFileException()
        {
        }

        public McmOpenFileException(string message) : base(message)
        {
        }

        public McmOpenFileException(string message, Exception inner) : base(message, inner)
        {
        }

        protected McmOpenFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
