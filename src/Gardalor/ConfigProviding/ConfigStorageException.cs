/*
 * Base of every config-storage exception in these files, derived from ApplicationException. Each
 * constructor only forwards to the base, and the protected serialization constructor lets derived
 * types deserialize through base(info, context).
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageException : ApplicationException
    {
        public ConfigStorageException()
            : base()
        { }

        public ConfigStorageException(string message)
            : base(message)
        { }

        public ConfigStorageException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
