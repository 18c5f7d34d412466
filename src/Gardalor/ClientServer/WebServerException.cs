/*
 * Exception type for web server failures. It exposes the standard exception constructors,
 * including the protected one used when deserializing.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Ошибка работы Веб-сервера системы
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class WebServerException : GardalorException
    {
        public WebServerException() { }

        public WebServerException(string message) : base(message) { }
        
        public WebServerException(string message, Exception inner) : base(message, inner) { }
        
        protected WebServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
