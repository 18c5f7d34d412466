/*
 * Exception for failed PTZ requests, derived from GardalorException, with the usual message,
 * inner-exception and serialization constructors.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Ошибка запроса PTZ
    /// </summary>
    [Serializable]
    public class PtzException : GardalorException
    {
        public PtzException() { }

        public PtzException(string message) : base(message)
        {
        }

        public PtzException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, as required by the [Serializable]
        /// attribute.
        /// </summary>
        protected PtzException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context) { }
    }
}
