using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    /// <summary>
    /// Ошибка декодирования: a frame that cannot be decoded, such as one whose chain of dependent frames is broken.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class DecodingException : GardalorException
    {
        public DecodingException() : base("Decoding error.") { }
        public DecodingException(string message) : base(message) { }
        public DecodingException(string message, Exception inner) : base(message, inner) { }
        protected DecodingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
