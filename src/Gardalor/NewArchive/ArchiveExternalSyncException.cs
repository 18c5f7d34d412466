/*
 * A GardalorException subtype whose constructors only forward to the base: the empty one, message,
 * message with inner exception, and the protected constructor used to rebuild an instance from
 * serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.NewArchive
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveExternalSyncException : GardalorException
    {
        public ArchiveExternalSyncException()
        {
        }

        public ArchiveExternalSyncException(string message) : base(message)
        {
        }

        public ArchiveExternalSyncException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ArchiveExternalSyncException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
