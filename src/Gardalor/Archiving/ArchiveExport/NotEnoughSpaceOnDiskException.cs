/*
 * Exception in the archive export namespace that adds no members of its own; each of its four
 * constructors passes a message, an inner exception or serialization data straight to
 * GardalorException.
 */
using System;

namespace Gardalor.Archiving.ArchiveExport
{

    [Serializable]
    [GardalorSerializable]
    internal class NotEnoughSpaceOnDiskException : GardalorException
    {
        public NotEnoughSpaceOnDiskException()
        {
        }

        public NotEnoughSpaceOnDiskException(string message) : base(message)
        {
        }

        public NotEnoughSpaceOnDiskException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild an instance from SerializationInfo.
        /// </summary>
        protected NotEnoughSpaceOnDiskException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
