/*
 * ConfigStorageException subtype with no members of its own and the usual four forwarding
 * constructors. The protected one rebuilds an instance from SerializationInfo during
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageCreationException : ConfigStorageException
    {
        public ConfigStorageCreationException()
        { }

        public ConfigStorageCreationException(string message)
            : base(message)
        { }

        public ConfigStorageCreationException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
