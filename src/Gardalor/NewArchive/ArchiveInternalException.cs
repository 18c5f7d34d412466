/*
 * A GardalorException subtype that HeaderCodec.ReadHeader throws when a packet's first byte is not
 * the presence marker. Its constructors pass the message, inner exception or serialization data to
 * the base.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.NewArchive
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveInternalException : GardalorException
    {
        public ArchiveInternalException()
        {
        }

        public ArchiveInternalException(string message) : base(message)
        {
        }

        public ArchiveInternalException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ArchiveInternalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
