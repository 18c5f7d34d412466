/*
 * When FindAndLogExceptionAndThrow finds this type, the caller receives
 * ConfigProviderStorageCorruptedException carrying the MsgIncorrectLicense string instead of the
 * message given to these forwarding constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageCorruptedException : ConfigStorageException
    {
        public ConfigStorageCorruptedException()
        { }

        public ConfigStorageCorruptedException(string message)
            : base(message)
        { }

        public ConfigStorageCorruptedException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageCorruptedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
