/*
 * ConfigStorageException subtype that adds no state or behaviour. All four constructors pass the
 * message, inner exception or serialization data straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageInactiveException : ConfigStorageException
    {
        public ConfigStorageInactiveException()
        { }

        public ConfigStorageInactiveException(string message)
            : base(message)
        { }

        public ConfigStorageInactiveException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageInactiveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
