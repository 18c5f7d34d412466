/*
 * Storage-level save error that FindAndLogExceptionAndThrow checks right after the corruption
 * case. It maps this type to ConfigProviderDemoSaveException with the ErrorDemoChangedUsers
 * message, whatever message was passed here.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageDemoSaveException : ConfigStorageException
    {
        public ConfigStorageDemoSaveException()
        { }

        public ConfigStorageDemoSaveException(string message)
            : base(message)
        { }

        public ConfigStorageDemoSaveException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageDemoSaveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
