/*
 * FindAndLogExceptionAndThrow checks this type last, just before its fallback, and maps it to
 * ConfigProviderAlrExistException with the InsufficientRightsForAddingServer message. The
 * constructors only forward to ConfigStorageException.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageServerAlreadyExistsException : ConfigStorageException
    {
        public ConfigStorageServerAlreadyExistsException()
        { }

        public ConfigStorageServerAlreadyExistsException(string message)
            : base(message)
        { }

        public ConfigStorageServerAlreadyExistsException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageServerAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
