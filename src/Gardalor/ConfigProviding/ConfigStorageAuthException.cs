/*
 * Authentication failure at storage level. FindAndLogExceptionAndThrow turns it into
 * ConfigProviderAuthException with the standard wrong-authentication message, and the constructors
 * just forward to ConfigStorageException.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageAuthException : ConfigStorageException
    {
        public ConfigStorageAuthException()
        { }

        public ConfigStorageAuthException(string message)
            : base(message)
        { }

        public ConfigStorageAuthException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageAuthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
