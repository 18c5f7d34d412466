using System;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    /// <summary>
    /// Thrown when the common configuration is incorrect or cannot be read or converted.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CommonConfigException : GardalorException
    {
        public CommonConfigException() {}
        public CommonConfigException(string message) : base(message) {}
        public CommonConfigException(string message, Exception inner) : base(message, inner) {}
        protected CommonConfigException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
