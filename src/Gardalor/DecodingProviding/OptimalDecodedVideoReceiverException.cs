/*
 * Application exception with the four usual constructors. The protected serialization constructor
 * lets this Serializable type be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.DecodingProviding
{
    /// <summary>
    /// Исключение, которое брошено методом <see cref="OriginalSizeBitmapProvider.GetBitmapWithTimeAsync"/>
    /// </summary>
    [Serializable, GardalorSerializable]
    public class OptimalDecodedVideoReceiverException : ApplicationException
    {
        public OptimalDecodedVideoReceiverException()
            : base() { }

        public OptimalDecodedVideoReceiverException(string message)
            : base(message) { }

        public OptimalDecodedVideoReceiverException(string message, Exception inner)
            : base(message, inner) { }

        /// <summary>
        /// Used during deserialization to restore the message and inner exception stored by the
        /// base class.
        /// </summary>
        protected OptimalDecodedVideoReceiverException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
