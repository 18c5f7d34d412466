/*
 * ConfigStorageException subtype without members of its own. The parameterless, message,
 * message-plus-inner and serialization constructors each forward unchanged to the base, so it
 * carries no data beyond what the base exception holds.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageServerHasForbiddenCamerasException : ConfigStorageException
    {
        public ConfigStorageServerHasForbiddenCamerasException()
        { }

        public ConfigStorageServerHasForbiddenCamerasException(string message)
            : base(message)
        { }

        public ConfigStorageServerHasForbiddenCamerasException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageServerHasForbiddenCamerasException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
