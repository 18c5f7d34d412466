/*
 * Base application exception for Gardalor code, with the usual message, inner-exception and
 * deserialization constructors.
 */
using System;

namespace Gardalor
{
    /// <summary>
    /// Базовый класс исключений Gardalor
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GardalorException : ApplicationException
    {
        public GardalorException() { }
        public GardalorException(string message) : base(message) { }
        public GardalorException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Deserialization constructor, used when a serialized instance is read back.
        /// </summary>
        protected GardalorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
