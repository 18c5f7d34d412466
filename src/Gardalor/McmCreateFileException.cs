using System;
using Gardalor.Archiving;

namespace Gardalor
{
    namespace Archiving
    {
        #region Archiving Exceptions

        /// <summary>
        /// The exception is thrown when trying to create a file with the initial master backup recording, the file with this name already exists, 
        /// but the file with this name is not available from any of the current servers from the recording pool.
        /// </summary>
        [Serializable, GardalorSerializable] 
        public class McmCreateFileException : GardalorException
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public McmCreateFileException() { }
            /// <summary>
            /// Constructor with additional information
            /// </summary>
            /// <param name="message">the user information</param>
            public McmCreateFileException(string message) : base(message) { }
            /// <summary>
            /// Constructor with inner exception
            /// </summary>
            /// <param name="message">the user information</param>
            /// <param name="inner">the exception contains additional information</param>
            public McmCreateFileException(string message, Exception inner)
                : base(message, inner) { }
            /// <summary>
            /// Serialization
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected McmCreateFileException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }

        #endregion
    }


}
